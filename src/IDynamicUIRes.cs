// Marks pages whose atlas comes from a downloaded bundle while they are shown.
public interface IDynamicUIRes
{
}
