// Working replacement for the product's STCommonData library, which is not available (STCommonData.Context): written from what the program calls.
namespace STCommonData.Context
{
    public enum AccountContextEnum
    {
        CreateAccount,
        Login,
        UpdateAccount,
    }
}
