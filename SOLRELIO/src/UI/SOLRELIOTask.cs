/*
 * Base task that holds a name, ID, priority, address and status, with virtual lifecycle methods
 * for derived tasks to override. In this class, Stop, Resume, Pause and Abort only set the status
 * field. Start replaces the ID with a fresh GUID string and reports success, while GetData returns
 * null. GetTaskStatus reports Pending no matter what status is stored, so the Status property and
 * that method can disagree.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    public partial class SOLRELIOTask : IDPITask, IDisposable
    {
        /// <summary>
        /// SOLRELIOTask.cs
        /// </summary>
        private string _Name;

        /// <summary>
        /// Protected so a derived task can change the status directly as well as through the
        /// lifecycle methods.
        /// </summary>
        protected SOLRELIOTaskStatus _Status;

        private string _ID;

        private int _Priority;

        private int _Address;

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public SOLRELIOTaskStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
            }
        }

        public string ID
        {
            get
            {
              return  _ID;
            }
            set
            {
                _ID = value;
            }
        }

        public int Priority
        {
            get
            {
                return _Priority;
            }
            set
            {
                _Priority = value;
            }
        }

        public int Address
        {
            get
            {
                return _Address;
            }
            set
            {
                _Address = value;
            }
        }

        /// <summary>
        /// Priority starts at 4; Status keeps the enum's zero value and Address stays 0 until set.
        /// </summary>
        public SOLRELIOTask(string taskName)
        {
            _Name = string.Empty;
            System.Guid guid = new Guid();
            _ID = guid.ToString();
            _Priority = 4;
            _Name = taskName;
        }

        /// <summary>
        /// Status is left as it is. Each call gives the task a new ID, so an ID read before Start
        /// differs from the one read after it.
        /// </summary>
        public virtual bool Start()
        {
            _ID = Guid.NewGuid().ToString();
            return true;
        }

        public virtual bool Stop()
        {
            _Status = SOLRELIOTaskStatus.Stoped;
            return true;
        }

        public virtual void Resume()
        {
            _Status = SOLRELIOTaskStatus.InProgress;
        }

        public virtual void Pause()
        {
            _Status = SOLRELIOTaskStatus.Paused;
        }

        public virtual void Abort()
        {
            _Status = SOLRELIOTaskStatus.Aborted;
        }

        public virtual object GetData()
        {
            return null;
        }

        /// <summary>
        /// Returns Pending whatever _Status holds; the stored value is read through Status instead.
        /// </summary>
        public virtual SOLRELIOTaskStatus GetTaskStatus()
        {
            return SOLRELIOTaskStatus.Pending;
        }

        /// <summary>
        /// The base task holds nothing to release; a task that does overrides this.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
