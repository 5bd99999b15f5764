// Stand-in for the front program: loads the plug-in on the data in the given folder and runs the
// cashier's actions typed on standard input until "quit".
using System;
using System.Globalization;
using System.Linq;
using Plugin.App;

namespace FrontHost
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var front = new FrontProgram(args[0]);

            using (new MineTraPlugin(front, front, front))
            {
                Console.WriteLine("Commands: shift open, shift close, order FILE, kitchen ORDER-ID, pay ORDER-ID SUM, cheque, quit");

                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                    try
                    {
                        switch (words.FirstOrDefault())
                        {
                            case "shift" when words[1] == "open":
                                front.OpenShift();
                                break;
                            case "shift" when words[1] == "close":
                                front.CloseShift();
                                break;
                            case "order":
                                front.ChangeOrder(words[1]);
                                break;
                            case "kitchen":
                                front.ChangeKitchenOrder(Guid.Parse(words[1]));
                                break;
                            case "pay":
                                front.Pay(Guid.Parse(words[1]), decimal.Parse(words[2], CultureInfo.InvariantCulture));
                                break;
                            case "cheque":
                                front.PrintCheque();
                                break;
                            case null:
                                break;
                            default:
                                Console.WriteLine($"Unknown command: {line}");
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"{line}: {ex.Message}");
                    }
                }
            }
        }
    }
}
