/*
 * Declares a status enumeration with explicit values 0 through 6, and a callback delegate type
 * that receives a single boolean result.
 */
namespace SOLRELIO.DTMOrion
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using SOLRELIO.Client;
    using SOLRELIO.Configuration;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.Localization;
    using SOLRELIO.Network;

    /// <summary>
    /// Calibration Status Enum
    /// </summary>
    public enum CalStatus
    {
        /// <summary>
        /// Each member has an explicit value, so reordering the members does not change the integer
        /// any member maps to.
        /// </summary>
        ReadytoRun = 0,
        Starting = 1,
        InProgress = 2,
        Success = 3,
        Failure = 4,
        NotStarted = 5,
        NoFactoryCal = 6
    }

    /// <summary>
    /// Delegate Definition
    /// </summary>
    /// <param name="response">bool type</param>
    public delegate void ResultCallback(bool response);
}
