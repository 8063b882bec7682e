namespace QuanoVio.Models
{
    /// <summary>
    /// Messages sent through Utilities.Subscribe; the platform's SMS reader sends SmsRecieved with the code.
    /// </summary>
    public enum Events
    {
        SmsRecieved
    }
}
