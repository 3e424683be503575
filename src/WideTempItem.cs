/*
 * Holds max and min values plus an auto flag, defaulting false.
 */
namespace PCB_Client
{
    public class WideTempItem
    {
        public double max = 0, min = 0;
        public bool auto = false;
    }
}
