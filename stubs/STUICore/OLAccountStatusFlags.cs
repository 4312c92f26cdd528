// Working replacement for the product's STUICore library, which is not available (STUICore): written from what the program calls.
namespace STUICore
{
    using STUICore.Core;

    public static class OLAccountStatusFlags
    {
        /// <summary>
        /// Flags an account in order must carry
        /// </summary>
        public const UserStatusEnum AccountOK = UserStatusEnum.Member;
    }
}
