/// <summary>
/// An empty subclass of BaseUI that inherits all behaviour unchanged.
/// </summary>
public class TournamentUI : BaseUI
{
}
