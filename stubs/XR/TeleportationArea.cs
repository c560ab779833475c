// Stand-in for UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation.TeleportationArea (XR Interaction Toolkit
// package): an interactable surface marking where a user may teleport.
using UnityEngine.XR.Interaction.Toolkit.Interactables;

namespace UnityEngine.XR.Interaction.Toolkit.Locomotion.Teleportation
{
    /// <summary>
    /// A surface a user may teleport onto.
    /// </summary>
    public class TeleportationArea : XRBaseInteractable
    {
    }
}
