/*
 * Serializable description of a popup button. By default it is a secondary Cancel button that
 * closes the popup and runs no action.
 */
using System;
using UnityEngine;

namespace WorldBuilder.UI
{
    [Serializable]
    public class PopupButton
    {
        public PopupButtonType type = PopupButtonType.Secondary;
        public string label = "Cancel";
        public Action onClick = null;
        public bool onClickClosePopup = true;
    }
}
