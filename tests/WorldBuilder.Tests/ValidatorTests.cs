/*
 * Checks Validator's email, password, non-empty and folder-name rules. It also checks that
 * ValidatorBinder adds or removes an invalid class on UI Toolkit fields as their values change.
 */
using UnityEngine.UIElements;

using WorldBuilder.Misc;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Input validation and its binding to UI fields.
    /// </summary>
    public class ValidatorTests
    {
        #region Methods
        /// <summary>
        /// An address with a dot, a hyphen, a digit and a multi-part host passes; a host without a
        /// dot fails; null fails.
        /// </summary>
        [Theory]
        [InlineData("jane.doe-1@my-host.co.uk", true)]
        [InlineData("jane@host", false)]
        [InlineData(null, false)]
        public void ChecksEmails(string email, bool expected)
        {
            Assert.Equal(expected, Validator.IsValidEmail(email));
        }

        [Theory]
        [InlineData("secret", true)]
        [InlineData(null, false)]
        public void ChecksNonEmptyValuesAndPasswords(string value, bool expected)
        {
            Assert.Equal(expected, Validator.IsNotNullAndEmpty(value));
            Assert.Equal(expected, Validator.IsPassword(value));
        }

        /// <summary>
        /// A folder name fails on a slash, a colon, a leading or trailing space, a length over 255
        /// or com1. CONSOLE passes even though it begins with CON.
        /// </summary>
        [Theory]
        [InlineData("My Project", true)]
        [InlineData("My/Project", false)]
        [InlineData("a:b", false)]
        [InlineData(" Project", false)]
        [InlineData("Project ", false)]
        [InlineData("LENGTH255", true)]
        [InlineData("LENGTH256", false)]
        [InlineData("com1", false)]
        [InlineData("CONSOLE", true)]
        public void ChecksFolderNames(string folderName, bool expected)
        {
            if (folderName.StartsWith("LENGTH"))
            {
                // A LENGTH row becomes that many a characters, so LENGTH256 gives a 256-character
                // name.
                folderName = new string('a', int.Parse(folderName.Substring(6)));
            }

            Assert.Equal(expected, Validator.IsValidFolderName(folderName));
        }

        [Fact]
        public void BinderMarksAnInvalidTextFieldOnValueChange()
        {
            var field = new TextField();
            field.value = "start";
            // The field is bound while it holds a valid value; only the later changes mark or
            // unmark it.
            ValidatorBinder.BindValidationToTextField(field, Validator.IsNotNullAndEmpty);

            field.value = "";
            Assert.True(field.ClassListContains("text-field-invalid"));

            field.value = "name";
            Assert.False(field.ClassListContains("text-field-invalid"));
        }

        [Fact]
        public void BinderMarksAToggleThatDiffersFromTheValidValue()
        {
            var toggle = new Toggle();
            toggle.value = true;
            // The toggle is true when bound, and setting it to false marks it invalid, so true
            // acts as the valid value here.
            ValidatorBinder.BindValidationToToggle(toggle);

            toggle.value = false;
            Assert.True(toggle.ClassListContains("toggle-invalid"));

            toggle.value = true;
            Assert.False(toggle.ClassListContains("toggle-invalid"));
        }
        #endregion
    }
}
