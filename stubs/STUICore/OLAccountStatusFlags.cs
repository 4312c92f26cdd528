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
