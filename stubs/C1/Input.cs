// Stand-in for the ComponentOne C1Input picture box: own code written from the program's callers.
namespace C1.Win.C1Input
{
    public class C1PictureBox : System.Windows.Forms.PictureBox { }
}
