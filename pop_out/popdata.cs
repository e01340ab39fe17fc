namespace pop_out
{
    /// <summary>
    /// The pop-up's DataContext: where its slide-in starts and stops (get_pop fills it).
    /// </summary>
    public class popdata
    {
        public double fromLeft { get; set; }
        public double toLeft { get; set; }
        public double fromTop { get; set; }
        public double toTop { get; set; }
        public string aa { get; set; }
    }
}
