/*
 * Writes debug text through Debug.WriteLine, which is dropped unless DEBUG is defined.
 */
namespace WindowsFormsApplication3
{
    public static class Logs
    {
        public static void debug(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }
    }
}
