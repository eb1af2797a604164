/*
 * User name row; UserId carries [Key] because it fits no key naming convention.
 */
namespace LorbeRia.Entities.DataStore
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class aspnet_Users
    {
        [Key]
        public Guid UserId { get; set; }
        public string UserName { get; set; }
    }
}
