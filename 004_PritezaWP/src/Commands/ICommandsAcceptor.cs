using System.Diagnostics.CodeAnalysis;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
    /// <summary>
    ///     Defines an interface for the acceptor of commands
    /// </summary>
    public interface ICommandsAcceptor
    {
        /// <summary>
        ///     Commit the commands
        /// </summary>
        void Commit();

        /// <summary>
        ///     Discard the commands
        /// </summary>
        void Discard();

        /// <summary>
        ///     Executes the given command
        /// </summary>
        void Do(CommandBase commandBase);
    }
}
