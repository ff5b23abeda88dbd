// Stand-in for the Facebook SDK's namespace Facebook.Unity, which the game only imports (its calls go through the game's FacebookManager).
namespace Facebook.Unity
{
}
