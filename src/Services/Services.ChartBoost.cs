/*
 * Service wrapper whose only behaviour of its own is an enabled flag that Disable and Enable
 * toggle.
 */
namespace Services
{
  public class ChartBoost : Service
  {
    public bool enabled = true;
    public ChartBoost() : base() {}

    public override void StartUp()
    {
      base.StartUp();
    }

    public void Disable()
    { enabled = false; }

    public void Enable()
    { enabled = true; }

  }
  
}
