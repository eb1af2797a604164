/*
 * Carries a user name and password as plain string properties.
 */
namespace LorbeRia.Repository.ViewModels
{
    public class LoginModel
    {
        public string userName { get; set; }
        public string password { get; set; }
    }
}
