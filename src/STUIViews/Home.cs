using STUIMvvmCommon.View;

namespace STUIViews
{
    /// <summary>
    /// Its only member is the nested HomeViewModel type, which adds nothing.
    /// </summary>
    public class Home : ViewBase
    {
        /// <summary>
        /// The simulation's home view model, as the simulation screens name it (Home.HomeViewModel).
        /// </summary>
        public class HomeViewModel : WeldeVia.Simulation.HomeViewModel
        {
        }
    }
}
