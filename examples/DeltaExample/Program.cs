using System;
using Delta;

// Loads the image file given, inverts the rectangle given, saves the result and prints the size.
// Usage: DeltaExample.exe <input> <x> <y> <width> <height> <output>
class Program
{
    static int Main(string[] args)
    {
        using (var img = new CDmvtImage(args[0]))
        using (var inverting = new CDmvtInverting())
        {
            inverting.AddSearchROI(new CDmvtRectRoi(int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4])));
            if (!inverting.Execute(img) || !img.Save(args[5]))
            {
                Console.WriteLine("could not invert and save " + args[5]);
                return 1;
            }
            Console.WriteLine(img.Width + " x " + img.Height);
            return 0;
        }
    }
}
