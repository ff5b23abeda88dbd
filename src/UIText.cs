// The game's text label widget: a UI Text the game tints and tweens.
using UnityEngine.UI;

public class UIText : Text
{
}
