namespace ElriVex.Gotcha.Logic
{
    /// <summary>
    /// What a thrown ball did: whether it hit a catchable creature, whether it spun well, and the
    /// throw quality from 0 to 1 (0 outside the sight ring, unset on a miss).
    /// </summary>
    public class HitInfo
    {
        public bool hit;
        public bool spin;
        public float quality;
    }
}
