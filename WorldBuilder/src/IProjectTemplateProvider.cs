/*
 * Supplies a GetProjectTemplatePathProcess object for callers to run.
 */
using WorldBuilder.Core.Processes;

public interface IProjectTemplateProvider
{
    public GetProjectTemplatePathProcess CreateGetProjectTemplatePathProcess();
}
