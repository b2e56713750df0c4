using System;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A task a data source can run: its Name and the Type of the task class.
    /// </summary>
    [Serializable]
    public class TaskDefinition : ElementDefinition
    {
        #region Constructor

        public TaskDefinition()
        {
        }
        #endregion
    }
}
