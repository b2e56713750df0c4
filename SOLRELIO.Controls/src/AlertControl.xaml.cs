/*
 * Defines three integer alert codes, 0 to 2, as constants.
 */
namespace SOLRELIO.Controls
{
    public class AlertType
    {
        public const int FailedFixSoon = 0;
        public const int MaintenanceFixSoon = 1;
        public const int Advisory = 2;
    }
}
