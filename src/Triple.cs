/*
 * Holds three values of independent types in settable properties, filled either through the
 * constructor or one at a time.
 */
namespace jalriRen
{
    class Triple<TA, TB, TC> 
    {
        public Triple()
        {
            
        }
        public Triple(TA first, TB second, TC third)
        {
            First = first;
            Second = second;
            Third = third;
        }
        public TA First { get; set; }
        public TB Second { get; set; }
        public TC Third { get; set; }
    }
}
