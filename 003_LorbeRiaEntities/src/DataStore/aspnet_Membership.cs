/*
 * Membership password row keyed by user; [Key] is needed because UserId fits no key naming
 * convention.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class aspnet_Membership
    {
        [Key]
        public Guid UserId { get; set; }
        public string Password { get; set; }
        public string PasswordSalt { get; set; }
    }
}
