/*
 * Carries a user's ID and name, plus a password and password salt pair.
 */
namespace LorbeRia.Repository.ViewModels
{
    using System;

    public class MembershipViewModel
    {
        public Guid userId { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        public string passwordSalt { get; set; }
    }
}
