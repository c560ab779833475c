namespace WorldBuilder.Plugins
{
    /// <summary>
    /// A wizard that the wizard runner can run.
    /// </summary>
    public interface IWizard
    {
    }
}
