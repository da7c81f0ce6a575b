/*
 * EventArgs types that carry data for download task events. These cover remote file details on
 * initialization, a speed value, a written length, an error from a thread, an error tied to a
 * DTaskConfig, and a change of task state. TaskStateChangedEventArgs derives from DTaskEventArgs,
 * so state-change handlers also see the Cancel flag. Every value is passed through a constructor
 * and can later be changed through a public setter.
 */
using System;

namespace Setup
{
    public class TaskInitializedEventArgs : EventArgs
    {
        private RemoteFileInfo m_RemoteFile;

        public TaskInitializedEventArgs(RemoteFileInfo fileInfo)
        {
            this.m_RemoteFile = fileInfo;
        }

        public RemoteFileInfo RemoteFile
        {
            get
            {
                return m_RemoteFile;
            }
            set
            {
                m_RemoteFile = value;
            }
        }
    }

    /// <summary>
    /// Speed is a decimal with no unit fixed here; its meaning depends on the code that raises the
    /// event.
    /// </summary>
    public class SpeedEventArgs : EventArgs
    {
        private decimal m_speed;

        public SpeedEventArgs(decimal speed)
        {
            this.m_speed = speed;
        }

        public decimal Speed
        {
            get
            {
                return m_speed;
            }
            set
            {
                m_speed = value;
            }
        }
    }

    public class WriteToStreamEventArgs : EventArgs
    {
        private long m_length;

        /// <summary>
        /// Length is the count handed over by the code that raises the event.
        /// </summary>
        public WriteToStreamEventArgs(long length)
        {
            this.m_length = length;
        }

        public long Length
        {
            get
            {
                return m_length;
            }
            set
            {
                m_length = value;
            }
        }
    }

    /// <summary>
    /// Carries only the exception. Unlike TaskErrorEventArgs, it holds no reference to a
    /// DTaskConfig.
    /// </summary>
    public class TaskThreadErrorEventArgs : EventArgs
    {
        private Exception m_Error;

        public TaskThreadErrorEventArgs(Exception error)
        {
            this.m_Error = error;
        }

        public Exception Error
        {
            get
            {
                return m_Error;
            }
            set
            {
                this.m_Error = value;
            }
        }
    }

    public class TaskErrorEventArgs : EventArgs
    {
        private Exception m_Error;
        private DTaskConfig m_ErrorThread;

        /// <summary>
        /// The DTaskConfig comes first in the parameter list but is stored as ErrorThread after the
        /// error field is set; the order of the assignments has no effect.
        /// </summary>
        public TaskErrorEventArgs(DTaskConfig dtc, Exception error)
        {
            this.m_Error = error;
            m_ErrorThread = dtc;
        }

        public Exception Error
        {
            get
            {
                return m_Error;
            }
            set
            {
                this.m_Error = value;
            }
        }

        public DTaskConfig ErrorThread
        {
            get
            {
                return m_ErrorThread;
            }
            set
            {
                m_ErrorThread = value;
            }
        }
    }

    /// <summary>
    /// Declared before its base class in the file, which C# allows.
    /// </summary>
    public class TaskStateChangedEventArgs : DTaskEventArgs
    {
        private DTaskState m_OldState;
        private DTaskState m_NewState;

        /// <summary>
        /// Calls the parameterless base constructor implicitly, so Cancel starts as false.
        /// </summary>
        public TaskStateChangedEventArgs(DTaskState oldState, DTaskState newState)
        {
            this.m_OldState = oldState;
            this.m_NewState = newState;
        }

        public DTaskState OldState
        {
            get
            {
                return m_OldState;
            }
            set
            {
                m_OldState = value;
            }
        }

        public DTaskState NewState
        {
            get
            {
                return m_NewState;
            }
            set
            {
                m_NewState = value;
            }
        }
    }

    public class DTaskEventArgs : EventArgs
    {
        /// <summary>
        /// Defaults to false; only the bool constructor or the setter changes it.
        /// </summary>
        private bool m_Cancel;

        public DTaskEventArgs()
        {
        }

        public DTaskEventArgs(bool cancel)
        {
            this.m_Cancel = cancel;
        }

        public bool Cancel
        {
            get
            {
                return m_Cancel;
            }
            set
            {
                m_Cancel = value;
            }
        }
    }

}
