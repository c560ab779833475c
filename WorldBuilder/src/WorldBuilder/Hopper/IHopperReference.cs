/*
 * Changes location from a VRML file path, shows info, warning and error popups with a title, a
 * message and any number of labeled button actions, and gives access to a rig. IRig reads position
 * and forward, head, gaze and per-hand vectors, and sets the avatar's position and facing.
 */
using System;
using UnityEngine;

namespace WorldBuilder.Hopper
{
    public interface IHopperReference
    {
        public void ChangeLocation(string VrmlFilePath);
        public void ShowInfoPopup(string title, string message, params (string buttonLabel, Action action)[] buttons);
        public void ShowWarningPopup(string title, string message, params (string buttonLabel, Action action)[] buttons);
        public void ShowErrorPopup(string title, string message, params (string buttonLabel, Action action)[] buttons);

        public IRig Rig { get; }

    }

    public interface IRig
    {
        public Vector3 GetPosition();
        public Vector3 GetForward();
        public void SetAvatarPosition(Vector3 position, Vector3 forward);

        public Vector3 GetHeadPosition();
        /// <summary>
        /// Rotations come back as Vector3, not Quaternion.
        /// </summary>
        public Vector3 GetHeadRotation();
        public Vector3 GetGazeDirection();

        public Vector3 GetLeftHandPosition();
        public Vector3 GetLeftHandRotation();
        public Vector3 GetLeftHandDirection();

        public Vector3 GetRightHandPosition();
        public Vector3 GetRightHandRotation();
        public Vector3 GetRightHandDirection();
    }
}
