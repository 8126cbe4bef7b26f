namespace Cinchoo.Core.ServiceHost
{
    /// <summary>
    /// The modes the host runs in; the host names its log after the member.
    /// </summary>
    public enum ServiceRunMode
    {
        Service,
        Console,
        Install,
        Uninstall,
        GenerateKeys,
        Encrypt,
        Decrypt
    }
}
