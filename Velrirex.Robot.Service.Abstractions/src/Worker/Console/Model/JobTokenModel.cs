namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Model
{
    /// <summary>
    /// Pairs a job's Jwt token with its impersonation token.
    /// </summary>
    public class JobTokenModel
    {
        /// <summary>
        /// Jwt token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Impersonation token
        /// </summary>
        public ImpersonationTokenModel ImpersonationToken { get; set; }
    }
}
