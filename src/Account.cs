/*
 * Holds a response's result and reason strings as settable properties.
 */
namespace WindowsFormsApplication3
{
    public class Account
    {
        public string result { get; set; }

        public string reason { get; set; }
    }
}
