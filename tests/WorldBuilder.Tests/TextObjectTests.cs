/*
 * Checks TextObjectData: each setting must reach the child TextMeshPro, the object's renderer or
 * its border part, and must still be there after Restore. A string signal wired to the set-text
 * connector replaces the shown text. A text asset looked up by key gives the current UI language's
 * text, even over a text set later by hand. A key for an asset that isn't loaded leaves the shown
 * text alone.
 */
using System;
using System.Globalization;

using TMPro;

using UnityEngine;

using WorldBuilder.AssetManagment;
using WorldBuilder.Core.Components;
using WorldBuilder.Signals;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// The text object (TextObjectData with its TextMeshPro, border and background).
    /// </summary>
    [Collection("Engine")]
    public class TextObjectTests : SceneTest
    {
        #region Methods
        [Fact]
        public void TextObjectAppliesAndKeepsItsSettingsAndTakesTextFromItsSignal()
        {
            var blue = new Color(0f, 0f, 1f, 1f);
            var input = Signal<StringSignal>();
            var text = NewObject().AddComponent<TextObjectData>();
            text.ChangeText("Hello");
            text.ChangeTextFontStyleBold(true);
            text.ChangeTextFontStyleUnderline(true);
            text.ChangeFontSize(2f);
            text.ChangeTextColor(Color.red);
            text.ChangeAligmentHorizontal(HorizontalAlignmentOptions.Right);
            text.ChangeTextMargin(new Vector4(1f, 2f, 3f, 4f));
            text.ChangeBackgroundColor(blue);
            text.ChangeBorderVisibility(true);
            text.ChangeBorderWidth(5f);
            // The signal is wired before Restore, so the final assertion shows the connection is
            // restored too.
            text.SetTextSignalConnector.AddIncoming(input.Id);

            var restored = Restore(text);
            var tmp = restored.GetComponentInChildren<TextMeshPro>();
            Assert.Equal("Hello", tmp.text);
            Assert.Equal(FontStyles.Bold | FontStyles.Underline, tmp.fontStyle);
            Assert.Equal((2f, Color.red), (tmp.fontSize, tmp.color));
            Assert.Equal(HorizontalAlignmentOptions.Right, tmp.horizontalAlignment);
            Assert.Equal(new Vector4(1f, 2f, 3f, 4f), tmp.margin);
            // The background color goes to the object's own MeshRenderer material under
            // _BaseColor.
            Assert.Equal(blue, restored.GetComponent<MeshRenderer>().material.GetColor("_BaseColor"));
            Assert.True(Part<MeshRenderer>(restored, "Border").enabled);
            // With border width 5, the border mesh's fifth vertex is expected at (0.05, 0.05, 0).
            Assert.Equal(new Vector3(0.05f, 0.05f, 0f), Part<MeshFilter>(restored, "Border").sharedMesh.vertices[4]);

            input.ChangeValue("Bye");
            Assert.Equal("Bye", tmp.text);
        }

        [Fact]
        public void TextAssetGivesTheSystemLanguagesTextAndOverridesTheOwnTextWhenRestored()
        {
            var previous = CultureInfo.CurrentUICulture;
            try
            {
                // German stays current through Restore, so the restored text is also expected in
                // German.
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                var text = NewObject().AddComponent<TextObjectData>();
                text.SetAsset(AddAsset(AssetTypes.Text, "key,English,German\nHELLO,Hello,Hallo\n"));
                text.SetUseAsset(true);
                text.SetAssetText("HELLO");
                Assert.Equal("Hallo", text.GetComponentInChildren<TextMeshPro>().text);
                // The own text set after choosing the asset does not win on restore: the restored
                // object shows the asset's text.
                text.ChangeText("Own");

                var restored = Restore(text);
                Assert.Equal("Hallo", restored.GetComponentInChildren<TextMeshPro>().text);
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }
        }

        [Fact]
        public void TextKeyWithoutALoadedTextAssetKeepsTheShownText()
        {
            var text = NewObject().AddComponent<TextObjectData>();
            text.ChangeText("Own");
            // No asset has this Guid, so no table is loaded.
            text.SetAsset(Guid.NewGuid());
            text.SetAssetText("HELLO");

            Assert.Null(text.TextData);
            Assert.Equal("HELLO", text.TextKey);
            // The key is kept, but without a table the own text stays shown.
            Assert.Equal("Own", text.GetComponentInChildren<TextMeshPro>().text);
        }
        #endregion
    }
}
