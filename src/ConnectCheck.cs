namespace Dradavio
{
    /// <summary>
    /// Order matters: the workshop shows tips only for results after SameNodeType.
    /// </summary>
    public enum ConnectCheck
    {
        Success,
        AlreadyConnected,
        ChildExisted,
        SameNodeType,
        ChildCountLimit,
        ErrorInterface
    }
}
