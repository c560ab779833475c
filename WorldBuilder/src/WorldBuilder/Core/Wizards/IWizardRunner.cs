/*
 * Runs one wizard by instance or by name, or several by names, each with a cancel callback.
 */
using System;
using UnityEngine.UIElements;

namespace WorldBuilder.Core.Wizards
{
    public interface IWizardRunner
    {
        public void RunWizards(string[] names, Action onCancel);
        public void RunWizardByName(string name, Action onCancel);
        public void RunWizard(Plugins.IWizard wizard, Action onCancel);
    }
}
