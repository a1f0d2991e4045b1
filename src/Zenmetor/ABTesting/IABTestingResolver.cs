/*
 * Single-method contract that produces an ABTestingResolution on request.
 */
namespace Zenmetor.ABTesting
{
    public interface IABTestingResolver
    {
        ABTestingResolution Resolve();
    }
}
