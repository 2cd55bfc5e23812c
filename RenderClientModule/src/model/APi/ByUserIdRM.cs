using RenderClient.Module;

namespace model.APi
{
    /// <summary>
    /// The account balance of the current user. Pmanager.GetByUserId writes the balances into
    /// data right after creating it and never sets success.
    /// </summary>
    public class ByUserIdRM
    {
        /// <summary>
        /// "True" by default, so Pmanager.CheckUser applies its balance test to a filled model.
        /// </summary>
        public string success { get; set; } = "True";

        public UserAccountData data { get; set; } = new UserAccountData();
    }
}
