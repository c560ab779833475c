/*
 * Drives an XRSlider on the same object, keeping its position range, value, handle and colliders
 * in step with the saved min and max positions and the inherited value. Init adds or gets the
 * slider, subscribes OnValueChanged, and applies the range and value. OnEnable and OnDisable add
 * and remove that listener once the slider exists. Each override that can replace the handle or
 * model pushes the handle and value back into the slider. After loading, the slider is disabled
 * for one frame and then re-enabled.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.XR.Content.Interaction;

using Newtonsoft.Json;

namespace WorldBuilder.Core.Components
{
public class SliderData : ValueInteractableData
  {
    // Getters
    [JsonIgnore] public float MinPosition { get { return m_MinPosition; } }
    [JsonIgnore] public float MaxPosition { get { return m_MaxPosition; } }

    // Constants
    [JsonIgnore] private const string SLIDER_GAME_OBJECT_NAME = "Slider";

    // Variables
    [JsonProperty("MinPosition")] private float m_MinPosition = -1f;
    /// <summary>
    /// Default range runs from -1 to 1 along the slider axis.
    /// </summary>
    [JsonProperty("MaxPosition")] private float m_MaxPosition = 1f;
    [JsonIgnore] private XRSlider m_XRSlider = null;

    public SliderData() { }

    private void OnEnable()
    {
      // Before Init runs, m_XRSlider is null and nothing is subscribed here; Init subscribes
      // itself.
      if (m_XRSlider != null) m_XRSlider.onValueChange.AddListener(OnValueChanged);
    }

    private void OnDisable()
    {
      if (m_XRSlider != null) m_XRSlider.onValueChange.RemoveListener(OnValueChanged);
    }

    protected override void Init()
    {
      base.Init();
      gameObject.name = SLIDER_GAME_OBJECT_NAME;
      m_XRSlider = this.AddOrGetComponent<XRSlider>();
      m_XRSlider.onValueChange.AddListener(OnValueChanged);
      m_XRSlider.SetPositionRange(m_MinPosition, m_MaxPosition);
      m_XRSlider.value = m_Value;

      m_XRSlider.interactionLayers = 0x10000000; // UILayerIndex

      SetModel();
    }

    public override void AfterDeserialization()
    {
      base.AfterDeserialization();

      // A coroutine cannot start on an object inactive in the hierarchy, so the restart is skipped there.
      if(gameObject.activeInHierarchy)
        StartCoroutine(RestartSliderCoroutine());
    }

    public override void ChangeValue(float value)
    {
      base.ChangeValue(value);
      // The slider gets the value clamped to 0..1, so 1.4 becomes 1, while the base call receives
      // the raw value.
      m_XRSlider.value = Mathf.Clamp01(value);
    }

    public void ChangeMinPosition(float minPosition)
    {
      m_MinPosition = minPosition;
      m_XRSlider.SetPositionRange(m_MinPosition, m_MaxPosition);
      // Reapplying the value after a range change moves the handle into the new range.
      ChangeValue(m_Value);
    }

    public void ChangeMaxPosition(float maxPosition)
    {
      m_MaxPosition = maxPosition;
      m_XRSlider.SetPositionRange(m_MinPosition, m_MaxPosition);
      ChangeValue(m_Value);
    }

    public override void ChangeObjectGuid(System.Guid id, out string errorMessage)
    {
      base.ChangeObjectGuid(id, out errorMessage);
      m_XRSlider.SetHandle(m_Handle);
    }

    public override void SetModelAsset(System.Guid modelAssetGuid)
    {
      base.SetModelAsset(modelAssetGuid);
      m_XRSlider.SetHandle(m_Handle);
      m_XRSlider.value = m_Value;

      // Every collider under the model's visuals is handed to the slider as its grab colliders.
      Collider[] colliders = m_Visuals.GetComponentsInChildren<Collider>();
      m_XRSlider.SetColliders(colliders);
    }

    public override void SetDefaultModel()
    {
      base.SetDefaultModel();

      // Mesh
      m_MeshFilter.sharedMesh = GenerateCubeMesh(.25f, .5f, .2f);

      // Collider
      Collider collider = m_Handle.gameObject.AddComponent<BoxCollider>();
      Collider[] colliders = { collider };
      m_XRSlider.SetColliders(colliders);

      // XRSlider Handle
      m_XRSlider.SetHandle(m_Handle);
      m_XRSlider.value = m_Value;
    }

    protected override string TrySetLocationObjectAsHandle(string objectGuid, bool setPosToObjectPos=false)
    {
      var error = base.TrySetLocationObjectAsHandle(objectGuid, setPosToObjectPos);
      m_XRSlider.SetHandle(m_Handle);
      m_XRSlider.value = m_Value;
      return error;
    }

    /// <summary>
    /// Places the slider so that the point min + (max − min) × value along world right from it
    /// lands on the object. Example: min -1, max 1, value 1 gives object − 1 × right, and that
    /// point is object − 1 + 2 = object.
    /// </summary>
    protected override void SetPositionToObjectPosition(ObjectIdentifierData objectInLocation)
    {
      float difference = m_MaxPosition - m_MinPosition;
      transform.position = objectInLocation.transform.position - m_MinPosition * Vector3.right - difference * m_Value * Vector3.right;
    }

    // Really weird and hacky way to fix the position of the XRSlider after changing the position range
    private IEnumerator RestartSliderCoroutine()
    {
      m_XRSlider.enabled = false;
      // Yielding null waits exactly one frame before the slider is enabled again.
      yield return null;
      m_XRSlider.enabled = true;
    }
  }
}
