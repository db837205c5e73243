namespace SportsTree.CoreLibrary.Handlers;

public static class EventsHandler
{
    //static action to update status text
    public static event Action<string> SubscribeToUpdateStatusTextEvent;
    /// <summary>
    /// Raising with no subscriber is a no-op thanks to the null-conditional call.
    /// </summary>
    public static void InvokeUpdateStatusTextEvent(string text)
    {
        SubscribeToUpdateStatusTextEvent?.Invoke(text);
    }
}
