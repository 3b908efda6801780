/*
 * Entry point: parses the arguments into Options, builds the chosen action, validates it and runs
 * it, and turns failures into exit codes.
 */
using CommandLine;
using Velrirex.Robot.Agent.Actions;
using SharedResources;

namespace Velrirex.Robot.Agent;

//  -a Nothing
internal class Program
{
    private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<Program>();

    [STAThread]
    private static async Task Main(string[] args)
    {
        try
        {
            var parseResult = Parser.Default.ParseArguments<Options>(args);

            var opt = parseResult?.Value;
            // Value is null when parsing fails, so bad arguments end in exit code -7.
            if (opt == null)
            {
                throw new ArgumentException("args cannot convert to options");
            }

            var action = ActionFactory.Create(opt);
            action.CheckValid();
            await action.Run();
        }
        catch (AgentException e)
        {
            // Exits with the error code, for example 100 for out of memory; other exceptions, such
            // as an unsupported action, give -1.
            Environment.Exit((int)e.ErrorCode);
        }
        catch (ArgumentException e)
        {
            _logger.Error(e);
            Environment.Exit(-7);
        }
        catch (Exception e)
        {
            _logger.Error(e);
            Environment.Exit(-1);
        }
    }
}
