// Stand-in for the Diffusion plugin's DiffusionPlatform; no value is named by the game.
public enum DiffusionPlatform
{
}
