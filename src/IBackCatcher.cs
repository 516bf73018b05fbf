/// <summary>
/// Something that handles the device back key while it is the newest catcher registered with
/// BackButtonHelper.
/// </summary>
public interface IBackCatcher
{
    /// <summary>
    /// What the back key does now; null means the key is ignored at the moment.
    /// </summary>
    System.Action OnBackButtonPressed { get; }
}
