/*
 * Checks three pieces against the shared builder from Builder.Provider, which is created once and
 * stepped until every plugin's setup process has finished. The checks are Command.Execute passing
 * that provider to Do, a UIWindow's parts and transition classes, and UIStyleColorProvider reading
 * colours from the provider's UIDocument.
 */
using UnityEngine;
using UnityEngine.UIElements;

using WorldBuilder.Core.Commands;
using WorldBuilder.Plugins;
using WorldBuilder.UI;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// A command executed through the command system, a window and the style colour provider.
    /// </summary>
    [Collection("Engine")]
    public class CommandAndWindowTests
    {
        #region Methods
        [Fact]
        public void ExecuteRunsDoWithTheReferenceProvider()
        {
            var command = new RecordingCommand();

            command.Execute();

            // Execute takes no provider, yet Do must receive the same instance that
            // Builder.Provider holds.
            Assert.Same(Builder.Provider, command.Provider);
        }

        [Fact]
        public void WindowIsBuiltWithItsPartsAndOpenAndCloseSwitchTheTransition()
        {
            var parent = new VisualElement();
            var window = new TestWindow(Builder.Provider, parent);
            // The window element is found in the parent by the name passed to the base
            // constructor. It starts with its own transition class and holds parts named header,
            // content and footer.
            Assert.Same(window.Window, parent.Q<VisualElement>("TestWindow"));
            Assert.Equal(new[] { "header", "content", "footer" }, new[] { window.Header.name, window.Content.name, window.Footer.name });
            Assert.True(window.Window.ClassListContains("fade-transition"));

            window.Open();
            Assert.True(window.IsOpen);
            Assert.False(window.Window.ClassListContains("fade-transition"));
            // Closing adds bottom-side-transition, not the fade class given at construction, and
            // the next Open removes it again.
            window.Close();
            Assert.False(window.IsOpen);
            Assert.True(window.Window.ClassListContains("bottom-side-transition"));
            window.Open();
            Assert.False(window.Window.ClassListContains("bottom-side-transition"));
        }

        [Fact]
        public void ColorProviderReadsTheDocumentsColourVariableAndWhiteWhenMissing()
        {
            var color = new Color(0.2f, 0.4f, 0.6f, 1f);
            // The colour is set as a custom style on the document's root element and read back
            // under the same variable name; a name that was never set yields white.
            Builder.Provider.GetComponent<UIDocument>().rootVisualElement.SetCustomStyle("--test-color", color);

            Assert.Equal(color, UIStyleColorProvider.Instance.GetColorFromStyleClass("--test-color"));
            Assert.Equal(Color.white, UIStyleColorProvider.Instance.GetColorFromStyleClass("--missing-color"));
        }
        #endregion

        private sealed class RecordingCommand : Command
        {
            public IReferenceProvider Provider { get; private set; }

            public override bool Do(IReferenceProvider referenceProvider)
            {
                Provider = referenceProvider;
                return true;
            }
        }

        private sealed class TestWindow : UIWindow
        {
            public TestWindow(IReferenceProvider referenceProvider, VisualElement parent)
                : base(referenceProvider, parent, "fade-transition", WindowStyles.Default, "TestWindow")
            {
            }
        }
    }
}
