/*
 * Service holding debug-panel state. ShowDebugPanel only sets viewPanel, and the static
 * CheatsButtonEnable flag is shared by every instance.
 */
namespace Services
{
  public class Cheats : Service
  {
    public static bool CheatsButtonEnable = true;
    public bool viewPanel = false;
    public string lastError = null;
    private bool showTelbeToInfo = true;
    private bool showBikeStats = true;
    private string iapChosen = null;
    private int chosenIAPIndex;

    public Cheats() : base() {}

    #region DEBUG PANELS
    public void ShowDebugPanel()
    {
      viewPanel = true;
    }
    #endregion
  }
}
