using System;

namespace WorldBuilder.UI
{
    /// <summary>
    /// A menu whose entries are registered anew each time it is built.
    /// </summary>
    public interface IUIMenu
    {
        /// <summary>
        /// Raised with the page being built, so each listener can register its menu items.
        /// </summary>
        public event Action<IUIMenuPage> OnMenuBuild;
    }
}
