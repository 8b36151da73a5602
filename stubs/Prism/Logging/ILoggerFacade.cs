// Stand-in for Prism 4's ILoggerFacade (Microsoft.Practices.Prism.Logging). The shell imports this
// namespace; nothing in the repository logs through it, so the type has no members.
namespace Microsoft.Practices.Prism.Logging
{
    /// <summary>
    /// Log sink of the Prism infrastructure.
    /// </summary>
    public interface ILoggerFacade
    {
    }
}
