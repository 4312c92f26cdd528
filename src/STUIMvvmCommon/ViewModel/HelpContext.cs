namespace STUIMvvmCommon.ViewModel
{
    /// <summary>
    /// What the help refers to: the name of the view on screen.
    /// </summary>
    public class HelpContext
    {
        public HelpContext(string view)
        {
            this.View = view;
        }

        public string View { get; private set; }
    }
}
