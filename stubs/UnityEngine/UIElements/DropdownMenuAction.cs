// Stand-in for UnityEngine.UIElements.DropdownMenuAction (Unity engine): an entry of a dropdown menu; here only its
// Status flags are used.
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
    }
}
