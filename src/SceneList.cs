/// <summary>
/// Defines string constants for scene names, so callers all use one spelling.
/// </summary>
public class SceneList
{
    public const string GameLauncher = "GameLanucher";
    public const string Login = "Welcome";
    public const string Main = "GameMaster";
    public const string Register = "Register";
}
