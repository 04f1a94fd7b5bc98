/*
 * Parses loose boolean text by packing up to four ASCII-lowercased characters after any leading
 * whitespace into one int and comparing it against constant patterns for 1, t, y, yes and true;
 * anything else, including null or empty input, gives false.
 */
using System;

namespace ZALVATIA {
  static class BoolParser {
    const int trueOne = '1' << 24;
    const int trueT = 't' << 24;
    const int trueY = 'y' << 24;
    const int trueYes = 'y' << 24 | 'e' << 16 | 's' << 8;
    const int trueFull = 't' << 24 | 'r' << 16 | 'u' << 8 | 'e';

    public static int TrimAndLower(string str) {
      int l = str.Length - 1;
      if (l == 0) {
        var lower = (int)str[0];
        if (lower >= 65 && lower <= 90) lower += 32;
        return lower << 24;
      } else {
        int i = 0;
        for (; i <= l; i++) {
          if (!char.IsWhiteSpace(str[i])) break;
        }
        int rtn = 0;
        int j = 24;
        // Each character fills the next lower byte from the top, so " Yes " becomes
        // 'y'<<24|'e'<<16|'s'<<8 and equals trueYes, since stopping at whitespace drops the
        // trailing space.
        while (j >= 0 && i <= l) {
          var c = str[i];
          if (c >= 'A' && c <= 'Z') {
            c = (char)(c + 32);
          } else if (char.IsWhiteSpace(c)) {
            break;
          }
          rtn = rtn | (c << j);
          j -= 8;
          i++;
        }
        return rtn;
      }
    }

    internal static bool Parse(string value) {
      if (value != null) {
        var bits = TrimAndLower(value);
        switch (bits) {
          case trueOne:
          case trueT:
          case trueY:
          case trueYes:
          case trueFull:
            return true;
        }
      }
      return false;
    }

    internal static bool IsFalse(string value) {
      return !Parse(value);
    }

    internal static bool IsTrue(string value) {
      return Parse(value);
    }
  }//end BoolParser
}
