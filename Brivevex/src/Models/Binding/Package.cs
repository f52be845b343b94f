/*
 * Has no members, so a package value carries no data.
 */
namespace Brivevex.Models.Binding
{
    public class Package
    {
    }
}
