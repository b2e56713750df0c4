namespace SOLRELIO.OrionSGMBL
{
    using System;


    /// <summary>
    /// callback delegate for fixing the trim related items. Check FixUnfixSecondaryMA in TrimHelper.cs
    /// for usage.
    /// </summary>
    public delegate void ResultCallback(bool response);

    /// <summary>
    /// Enum which contains status constants for Calibration.
    /// </summary>
    public enum CalStatus
    {
        /// <summary>
        /// Numeric values start at zero and follow declaration order, so inserting a member shifts
        /// every later value.
        /// </summary>
        ReadytoRun = 0,
        Starting,
        InProgress,
        Success,
        Failure,
        NotStarted,
        NoFactoryCal,
    }
}
