/// <summary>
/// A screen that uses only the transitions inherited from BaseScreen.
/// </summary>
public class GameOverScreen : BaseScreen
{
}
