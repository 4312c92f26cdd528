// Working replacement for the product's STUIComponents library, which is not available (STUIComponents): base of the handlers' result and kind codes that the view models compare by reference ("as ErrorCode",
// "as DeviceType"): each code is one instance with a name.
namespace STUIComponents
{
    public abstract class NamedCode
    {
        private readonly string name;

        protected NamedCode(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return this.name;
        }
    }
}
