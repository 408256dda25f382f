// Stand-in for the Windows Bluetooth API (Windows.Foundation): the event delegate of the
// Bluetooth types.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
