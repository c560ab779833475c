/*
 * Read-only name of a location plus its project, location and logic paths.
 */
namespace WorldBuilder.Core
{
    public interface ILocation
    {
        public string Name { get; }
        public string ProjectPath { get; }
        public string LocationPath { get; }
        public string LogicPath { get; }
    }
}
