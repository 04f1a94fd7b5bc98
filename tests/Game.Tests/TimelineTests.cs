using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZALVATIA;

public class TimelineTests : GameTest
{
	static TimelineThreadAnimation Thread( string id, float start, float end, TimelineCmd.CmdFlags flags, int repeats = 0 ) {
		return new TimelineThreadAnimation { identifier = id, startTime = start, endTime = end, cmdFlags = flags, timeJump = new TimelineJump { identifier = id, repeatCount = repeats } };
	}

	// The front end plays the title timeline's DefaultRange, and its event callback holds it at the
	// share event.
	[Fact]
	public void FrontEndPlaysTheTitlesAndHoldsAtTheShareEvent() {
		UIRoot root = Make<UIRoot>( "FrontEnd" );
		TimelineController titles = Make<TimelineController>( "MainTimeline", t => {
			t.endTime = 5f;
			t.ranges.Add( new TimelineRange { identifier = "HighScoreRange", startTime = 3f, endTime = 5f } );
			t.ranges.Add( new TimelineRange { identifier = "DefaultRange", startTime = 0f, endTime = 3f } );
			t.threads.Add( Thread( "Share", 1f, 2f, TimelineCmd.CmdFlags.hasEvents ) );
		}, root.transform );
		Menus( (MenuController.MenuMode.FrontEnd, root.gameObject) );
		StartGame();
		Frames( 60 );
		Assert.Equal( MenuController.MenuMode.FrontEnd, MenuController.GetMode() );
		Assert.Equal( "DefaultRange", titles.ActiveRange.identifier );
		Assert.Equal( 1f, titles.Time );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	// The time stops at endTime exactly, where VFXSuicide ends its object.
	[Fact]
	public void TimeRunsToEndTimeAndStops() {
		TimelineController timeline = Make<TimelineController>( "Vfx", t => t.endTime = 1f );
		timeline.gameObject.AddComponent<VFXSuicide>();
		Frames( 15 );
		Assert.InRange( timeline.Time, 0.45f, 0.55f );
		Assert.True( timeline != null );
		Frames( 30 );
		Assert.Equal( 1f, timeline.Time );
		Assert.True( timeline == null );
	}

	// A range starts at its start without raising the events before it, raises those inside it,
	// and stops at its end; a Pause holds the time until the callback lets it go.
	[Fact]
	public void PlayRangePlaysItsRangeAndPauseHoldsTheTime() {
		List<string> events = new List<string>();
		TimelineController timeline = Make<TimelineController>( "Timeline", t => {
			t.endTime = 10f;
			t.ranges.Add( new TimelineRange { identifier = "B", startTime = 5f, endTime = 6f } );
			t.threads.Add( Thread( "Before", 2f, 3f, TimelineCmd.CmdFlags.hasEvents ) );
			t.threads.Add( Thread( "In", 5.5f, 9f, TimelineCmd.CmdFlags.hasEvents ) );
		} );
		timeline.EventCallback = e => {
			events.Add( e.identifier );
			return events.Count < 10 ? TimelineEventCallbackData.ReturnType.Pause : TimelineEventCallbackData.ReturnType.Continue;
		};
		timeline.PlayRange( "B" );
		Assert.Equal( 5f, timeline.Time );
		Frames( 20 );
		Assert.Equal( 5.5f, timeline.Time );
		Frames( 30 );
		Assert.Equal( 6f, timeline.Time );
		Assert.Equal( 10, events.Count );
		Assert.All( events, id => Assert.Equal( "In", id ) );
	}

	// A jump sends the time back to its thread's start repeatCount times, raising the thread's event
	// again each time; SkipJump passes on. Setting Time refills the count.
	[Theory]
	[InlineData( TimelineJumpCallbackData.ReturnType.ProcessJump, 3, 2 )]
	[InlineData( TimelineJumpCallbackData.ReturnType.SkipJump, 1, 1 )]
	public void AJumpRepeatsItsCount( TimelineJumpCallbackData.ReturnType answer, int passes, int asked ) {
		int events = 0, jumps = 0;
		TimelineController timeline = Make<TimelineController>( "Timeline", t => {
			t.endTime = 3f;
			t.threads.Add( Thread( "Loop", 1f, 2f, TimelineCmd.CmdFlags.hasEvents | TimelineCmd.CmdFlags.hasTimeJumps, 2 ) );
		} );
		timeline.EventCallback = e => { events++; return TimelineEventCallbackData.ReturnType.Continue; };
		timeline.JumpCallback = j => { jumps++; return answer; };
		Frames( 200 );
		Assert.Equal( 3f, timeline.Time );
		Assert.Equal( passes, events );
		Assert.Equal( asked, jumps );
		timeline.Time = 0f;
		Frames( 200 );
		Assert.Equal( 2 * passes, events );
	}
}
