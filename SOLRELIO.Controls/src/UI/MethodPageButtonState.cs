using System;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The state of the wizard buttons a page asks for. The wizard engine (MethodWidget) acts on its
    /// own layouts only: ShowNext, ShowNextNoFinish, ShowBack, ShowBackNoNext, ShowFinish and
    /// ShowNothing (each a bit no other name holds, so no other name or combination such as
    /// Next | Previous | Cancel or All &amp; ~Next equals one). Every other state changes no button:
    /// the flags below only name the buttons a page of another version asks for (Next, Back,
    /// Cancel, FinishButton and buttons the wizard does not have: Help, Save, Write, OK, YesEnabled,
    /// OpenInBackground), under the names the pages of the different parts use.
    /// </summary>
    [Flags]
    public enum MethodPageButtonState
    {
        None = 0,
        Next = 0x1,
        Back = 0x2,
        Cancel = 0x4,
        FinishButton = 0x8,
        Help = 0x10,
        Save = 0x20,
        Write = 0x40,
        OK = 0x80,
        YesEnabled = 0x100,
        OpenInBackground = 0x200,
        ShowBackNoNext = 0x400,
        ShowNothing = 0x800,
        ShowNext = 0x1000,
        ShowBack = 0x2000,
        ShowFinish = 0x4000,
        ShowNextNoFinish = 0x8000,

        All = Next | Back | Cancel | FinishButton,

        // Other names of the single buttons.
        Previous = Back,
        Backward = Back,
        Forward = Next,
        CANCEL = Cancel,
        ShowCancel = Cancel,
        Finish = FinishButton,

        // Every button usable.
        Enabled = All,
        Enable = All,
        AllEnabled = All,
        EnabledAll = All,
        EnableAll = All | Write,
        VisibleAll = All,
        VisibleEnabled = All,
        VisibleEnabledSpecial = All,
        Ready = All,
        Normal = All,
        Default = All,
        DefaultState = All,
        Done = All,
        Complete = All,
        Completed = All,
        Reenter = All,

        // No button usable while the page works.
        Disabled = None,
        Disable = None,
        AllDisabled = None,
        DisabledAll = None,
        DisableAll = None,
        BothDisabled = None,
        VisibleDisabled = None,
        ReadOnly = None,
        Busy = None,
        Wait = None,
        Waiting = None,
        WaitingForIO = None,
        WORKING = None,
        Running = None,
        Processing = None,
        ProcessingVisible = None,
        FRPInProgress = None,
        Next_PageLoading = None,
        Reserved = None,

        // Next alone.
        NextEnabled = Next,
        Next_Enabled = Next,
        EnableNext = Next,
        EnableNextButton = Next,
        EnableOnlyNext = Next,
        NextOn = Next,

        // Everything but Next.
        NextDisabled = All & ~Next,
        Next_Disabled = All & ~Next,
        DisableNext = All & ~Next,
        DisableNextButton = All & ~Next,
        NextOff = All & ~Next,
        NextBusy = All & ~Next,
        Next_Timeout = All & ~Next,

        // Back alone, and everything but Back.
        BackEnabled = Back,
        EnabledPrevious = Back,
        EnableOnlyPrevious = Back,
        BackDisabled = All & ~Back,
        DisableBack = All & ~Back,
        DisablePreviousAndEnableFinish = All & ~Back,

        // Cancel alone, and everything but Cancel.
        CancelEnabled = Cancel,
        OnlyCancel = Cancel,
        Abort = Cancel,
        AbortOnly = Cancel,
        StopMethod = Cancel,
        Invalid = Cancel,
        UseResources = Cancel,
        CancelDisabled = All & ~Cancel,
        CancelDisable = All & ~Cancel,
        CancelOff = All & ~Cancel,

        // Next and Cancel.
        NextAndCancel = Next | Cancel,
        NextAndCancelEnabled = Next | Cancel,
        Next_Cancel = Next | Cancel,
        Cancel_Next = Next | Cancel,
        Enable_Cancel = Next | Cancel,
        Enable_Cancel_ExitApp_Next = Next | Cancel,
        DIRTY = Next | Cancel,
        DonotChangeOnNext = Next | Cancel,

        // Other sets named by their buttons.
        NextAndCancelDisabled = Back | FinishButton,
        DisablePreviousAndNext = Cancel | FinishButton,
        HideMethodCancelFinish = Next | Back,
        PreviousAndCancel = Back | Cancel,
        PreviousNextAndCancel = Back | Next | Cancel,
        Back_Next_Cancel = Back | Next | Cancel,
        BACK_NEXT = Back | Next,
        NextFinish = Next | FinishButton,
        FinishOnly = FinishButton
    }
}
