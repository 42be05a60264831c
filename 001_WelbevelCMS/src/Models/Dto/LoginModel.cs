/*
 * Login form model: data annotations make Login and Senha required and render Senha as a password
 * input, while Lembrar is an optional flag.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class LoginModel
    {
        [Required]
        [Display(Name = "User name")]
        public string Login { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Senha { get; set; }

        [Display(Name = "Remember me?")]
        public bool Lembrar { get; set; }
    }
}
