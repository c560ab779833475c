/*
 * Attaches value-changed callbacks to UI Toolkit fields. The callbacks add or remove an invalid
 * style class, so styling follows validity as the user edits. Validity is checked only on changes,
 * not at bind time.
 */
using UnityEngine.UIElements;

namespace WorldBuilder.Misc
{
    public static class ValidatorBinder
    {
        #region Fields
        private const string TEXT_FIELD_INVALID_STYLE_NAME = "text-field-invalid";
        private const string TOGGLE_INVALID_STYLE_NAME = "toggle-invalid";
        #endregion
        #region Methods
        public static void BindValidationToTextField(TextField textField, System.Func<string, bool> validationFunc)
        {
            textField.RegisterValueChangedCallback((changeEvent) =>
                {
                    var isValid = validationFunc(changeEvent.newValue);
                    // The class is added when invalid and removed when valid, so repeated events
                    // never stack it.
                    if (isValid) textField.RemoveFromClassList(TEXT_FIELD_INVALID_STYLE_NAME);
                    else textField.AddToClassList(TEXT_FIELD_INVALID_STYLE_NAME);
                }
             );
        }

        /// <param name="value">If the toggle value equals to this value, consider as valid.</param>
        public static void BindValidationToToggle(Toggle toggle, bool value = true)
        {
            toggle.RegisterValueChangedCallback((changeEvent) =>
                {
                   // With the default value true, an unchecked toggle gets toggle-invalid and a
                   // checked one loses it.
                   if(toggle.value == value) toggle.RemoveFromClassList(TOGGLE_INVALID_STYLE_NAME);
                   else toggle.AddToClassList(TOGGLE_INVALID_STYLE_NAME);
                }
             );
        }
        #endregion
    }
}
