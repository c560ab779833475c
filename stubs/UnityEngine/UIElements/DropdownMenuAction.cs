// Stand-in for UnityEngine.UIElements.DropdownMenuAction (Unity engine): an entry of a dropdown menu with its status.
using System;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// One action of a dropdown menu.
    /// </summary>
    public class DropdownMenuAction
    {
        /// <summary>
        /// Display state of an action (flags).
        /// </summary>
        [Flags]
        public enum Status
        {
            None = 0,
            Normal = 1,
            Disabled = 2,
            Checked = 4,
            Hidden = 8
        }

        #region Properties
        /// <summary>The action's menu name.</summary>
        public string name { get; }
        /// <summary>The action's status.</summary>
        public Status status { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Creates an action with a name and a status.
        /// </summary>
        public DropdownMenuAction(string actionName, Status status)
        {
            name = actionName;
            this.status = status;
        }
        #endregion
    }
}
