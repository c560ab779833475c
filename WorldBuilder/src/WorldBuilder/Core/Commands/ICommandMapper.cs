/*
 * Registers CommandMapEntry objects; overrideExisting defaults to false.
 */
namespace WorldBuilder.Core.Commands
{
    public interface ICommandMapper
    {
        public void Register(CommandMapEntry entry, bool overrideExisting = false);
    }
}
