/*
 * Defines one internal string constant, KDV_HEALTHCHECK, in a health check region.
 */
using SOLRELIO.Data;
using SOLRELIO.UI;
namespace SOLRELIO.OrionSGMBL
{
    internal class DTMConstants
    {
        #region Health Check
        public const string KDV_HEALTHCHECK = "DEN_HealthCheckResult";
        #endregion
    }
}
