// Replacement for Daltavio.Processes.Process (the maker's own library, not served): a named unit of work whose
// ProcessFunc runs as a coroutine on the engine's frame loop, with a status, a progress value and a finish event.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Daltavio.Processes
{
    /// <summary>
    /// A unit of work run as a coroutine; reports its status once through <see cref="onFinished"/>.
    /// </summary>
    public class Process
    {
        /// <summary>
        /// The lifecycle states of a process.
        /// </summary>
        public enum ProcessStatus
        {
            NotStarted,
            Running,
            Success,
            Failed
        }

        #region Properties
        /// <summary>
        /// The process name given to the constructor.
        /// </summary>
        public string Name => m_Name;

        /// <summary>
        /// The current status.
        /// </summary>
        public ProcessStatus Status => m_Status;
        #endregion

        #region Events
        /// <summary>
        /// Raised once with the final status when the process ends.
        /// </summary>
        public event Action<ProcessStatus> onFinished;
        #endregion

        #region Methods
        /// <summary>
        /// Creates a process; the parent argument is accepted for the call shape and not used.
        /// </summary>
        public Process(string name = null, Process parent = null)
        {
            m_Name = name;
        }

        /// <summary>
        /// Starts ProcessFunc on the frame loop; does nothing if already started.
        /// </summary>
        public void Start()
        {
            if (m_Status != ProcessStatus.NotStarted) return;
            m_Status = ProcessStatus.Running;
            Engine.StartRoutine(Run());
        }

        /// <summary>
        /// True once the process has ended (with any status).
        /// </summary>
        public bool IsFinished()
        {
            return m_Finished;
        }

        /// <summary>
        /// The work of the process; the default does nothing.
        /// </summary>
        protected virtual IEnumerator ProcessFunc()
        {
            yield break;
        }

        /// <summary>
        /// Stores the progress value (0..1).
        /// </summary>
        protected void ChangeProgress(float progress)
        {
            m_Progress = progress;
        }

        /// <summary>
        /// Steps ProcessFunc and the iterators it yields, nested to any depth, passing each other yield to the
        /// coroutine runner; a throw at any depth ends the process as Failed. Then finishes.
        /// </summary>
        private IEnumerator Run()
        {
            Stack<IEnumerator> work = new Stack<IEnumerator>();
            work.Push(ProcessFunc());
            while (work.Count > 0)
            {
                IEnumerator top = work.Peek();
                try
                {
                    if (top == null || !top.MoveNext())
                    {
                        work.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Status = ProcessStatus.Failed;
                    break;
                }
                if (top.Current is IEnumerator nested)
                    work.Push(nested);
                else
                    yield return top.Current;
            }
            if (m_Status == ProcessStatus.Running) m_Status = ProcessStatus.Success;
            m_Finished = true;
            onFinished?.Invoke(m_Status);
        }
        #endregion

        #region Fields
        /// <summary>
        /// The current status; a subclass may set a final status (e.g. Failed) before ProcessFunc ends.
        /// </summary>
        protected ProcessStatus m_Status = ProcessStatus.NotStarted;
        private string m_Name = null;
        private float m_Progress = 0f;
        private bool m_Finished = false;
        #endregion
    }
}
