/*
 * Prints one business call result using the default wrapper, then waits for console input before
 * exiting.
 */
using System;

namespace ExampleUsage
{
    class Program
    {
        static void Main(string[] args)
        {
            var myRootClass = new MyBizClass();
            Console.WriteLine(myRootClass.DoBuisinessStuff());
            Console.Read();
        }
    }
}
