/*
 * Plain data holder pairing two public strings, Executable and DisplayText, with no logic or
 * validation.
 */
namespace DependsNet
{
    public class CustomTool
    {
        public string Executable;
        public string DisplayText;
    }
}
