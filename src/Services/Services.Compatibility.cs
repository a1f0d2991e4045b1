/*
 * Service whose compatibility check accepts every device by returning true.
 */
namespace Services {
  public class Compatibility : Service {
    public Compatibility() : base() {}

    public bool CheckDeviceCompatibility() 
    {
      return true; 
    }
	}
}
