namespace Dradavio
{
    // Order matters: the workshop shows tips only for results after SameNodeType.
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
