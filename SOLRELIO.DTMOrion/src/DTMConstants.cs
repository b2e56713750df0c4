/*
 * Holds the device item name shared by the KDV health-check pages.
 */
namespace SOLRELIO.DTMOrion
{
    internal class DTMConstants
    {
        public const string KDV_HEALTHCHECK = "DEN_HealthCheckResult";
    }
}
