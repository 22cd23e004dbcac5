/*
 * Lists three database kinds, Jsp, Skp and None, with the values 0 to 2.
 */
namespace veltelix.Methods
{
    public enum DBType {Jsp=0, Skp=1, None=2 }
}
