namespace STCommonData.Context
{
    public enum AccountContextEnum
    {
        CreateAccount,
        Login,
        UpdateAccount,
    }
}
