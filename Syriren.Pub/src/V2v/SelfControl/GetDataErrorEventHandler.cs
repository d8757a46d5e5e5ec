
/*
 * Delegate type for events that report a failure while fetching data.
 */
namespace Syriren.V2v.SelfControl
{
    public delegate void GetDataErrorEventHandler(object sender, GetDataErrorEventArgs e);
}
