/*
 * Declares CDmvtSorting, a class with no fields and an empty constructor.
 */
namespace Delta
{
    public class CDmvtSorting
    {
        public CDmvtSorting()
        { 
        
        }
    }
}
