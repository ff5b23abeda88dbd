// The game's panel validator: a panel that implements it tells ScreenManager whether it may be left now.
public interface IValidator
{
	bool Validate();
}
