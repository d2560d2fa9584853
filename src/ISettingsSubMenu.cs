/// <summary>
/// Contract for a settings sub-menu that can be opened and closed.
/// </summary>
public interface ISettingsSubMenu
{
    void Open();
    void Close();
}
