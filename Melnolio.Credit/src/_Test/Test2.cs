/*
 * Declares a public class whose only constructor has an empty body.
 */
namespace Melnolio.Credit._Test
{
    public class Test2
    {
        public Test2()
        {

        }
    }
}
