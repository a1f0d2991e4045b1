/*
 * Eleven target environments, each with a matching distributor address constant in Config.
 */
namespace zenmetor.Telbeto
{
    public enum Endpoint
    {
        LOCAL,
        STAGE1,
        STAGE2,
        PREPROD,
        DEV,
        TEST,
        TEST2,
        LOAD,
        CERT,
        SUBMISSION,
        PROD
    }
}
