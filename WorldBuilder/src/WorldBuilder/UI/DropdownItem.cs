// UI Elements
using UnityEngine.UIElements;

namespace WorldBuilder.UI
{
    /// <summary>
    /// Wrapper class for DropdownMenu.AppendActions.
    /// </summary>
    public class DropdownItem
    {
        #region Properties
        public bool IsSeperator => m_IsSeperator;
		public string MenuName => m_MenuName;
		public System.Action<DropdownMenuAction> Callback => m_Callback;
		public DropdownMenuAction.Status Status => m_Status;
        #endregion
        #region Methods
		/// <summary>
        /// For Seperator.
        /// </summary>
		public DropdownItem(string subMenuPath = null)
		{
            // Only the name is set; m_IsSeperator keeps its initial true, which marks this item as
            // a separator.
            m_MenuName = subMenuPath;
        }

        public DropdownItem(string menuName, System.Action<DropdownMenuAction> callback, DropdownMenuAction.Status status = DropdownMenuAction.Status.Normal)
        {
			// Must be cleared here, because the field starts as true for the separator
			// constructor.
			m_IsSeperator = false;
            m_MenuName = menuName;
            m_Callback = callback;
            m_Status = status;
        }
		#endregion
		#region Fields
		/// <summary>
		/// Starts as true so the one-argument constructor gives a separator without setting it.
		/// </summary>
		private bool m_IsSeperator = true;
		private string m_MenuName = null;
		private System.Action<DropdownMenuAction> m_Callback = null;
        /// <summary>
        /// None stays only on separators; the action constructor sets Normal unless another status
        /// is passed.
        /// </summary>
        private DropdownMenuAction.Status m_Status = DropdownMenuAction.Status.None;
        #endregion
    }
}
