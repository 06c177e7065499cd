/*
 * A numeric attribute with a permanent quantity, an additive bonus and a staged "tempo" quantity.
 * set, add and mul change qty, clamp it, then copy it into tempo_qty. add_tempo changes only the
 * staged copy, which apply_tempo commits to qty and cancel_tempo discards. The bonus is never
 * clamped and is added only when the value is read.
 */
namespace welleren.soulsrescue.roguelike.life {
    class Attribut
    {
        public float fValue{
            get{ return (float)(qty + bonus); }
        }
        public float fMax{
            get{ return (float)qty_max; }
        }
        public float fMin{
            get{ return (float)qty_min; }
        }
        /// <summary>
        /// Ignores the bonus. A zero qty_max gives infinity or NaN under double division.
        /// </summary>
        public float fRatio{
            get{ return (float)(qty / qty_max); }
        }

        public int iValue{
            get{ return (int)(qty + bonus); }
        }
        public int iMax{
            get{ return (int)qty_max; }
        }
        public int iMin{
            get{ return (int)qty_min; }
        }
        /// <summary>
        /// The cast truncates, so within bounds the result is 0 below the maximum and 1 only at it;
        /// for example 50 of 100 yields 0.
        /// </summary>
        public int iRatio{
            get{ return (int)(qty / qty_max); }
        }

        public double Value{
            get{ return qty + bonus; }
        }

        public double Bonus{
            get{ return bonus; }
        }

        public double Tempo{
            get{ return tempo_qty + bonus; }
        }

        public double Max{
            get{ return qty_max; }
            // Re-clamps qty but leaves tempo_qty as it was.
            set{ qty_max = value;
                check_minmax(); }
        }

        public double Min{
            get{ return qty_min; }
            set{ qty_min = value;
                check_minmax(); }
        }

        public double Ratio{
            get{ return qty / qty_max; }
        }

        public string Name{
            get{ return name; }
        }

        double qty = 0;
        double bonus = 0;
        double qty_max = 0;
        double qty_min = 0;
        double tempo_qty = 0;
        string name = "";

        public Attribut (string name){
            this.name = name;
        }

        /// <summary>
        /// Stores the values without clamping, so qty can start outside the bounds until its next
        /// change.
        /// </summary>
        public Attribut (string name, double qty, double qty_min = 0, double qty_max = 0){
            this.name = name;
            this.qty = qty;
            tempo_qty = qty;
            this.qty_min = qty_min;
            this.qty_max = qty_max;
        }

        /// <summary>
        /// Goes through set, so unlike the named constructor the starting quantity is clamped.
        /// </summary>
        public Attribut (double qty, double qty_min = 0, double qty_max = 0){
            set (qty, qty_min, qty_max);
        }

        public void set (double value){
            qty = value;
            check_minmax ();
            tempo_qty = qty;
        }

        public void set_bonus (double value){
            bonus = value;
        }
        public void add_bonus (double value){
            bonus += value;
        }

        public void set (double qty, double qty_min = 0, double qty_max = 0){
            this.qty = qty;
            this.qty_min = qty_min;
            this.qty_max = qty_max;
            check_minmax ();
            tempo_qty = qty;
        }

        public void add (double value){
            qty += value;
            check_minmax ();
            tempo_qty = qty;
        }

        public void mul (double value){
            qty *= value;
            check_minmax ();
            tempo_qty = qty;
        }

        /// <summary>
        /// Bounds hold only when max is above min. With min 0 and max 10, a qty of 15 becomes 10.
        /// With the default bounds of 0 and 0, nothing is clamped.
        /// </summary>
        void check_minmax (){
            if (qty_max > qty_min) {
                if(qty > qty_max)
                    qty = qty_max;
                else if(qty < qty_min)
                    qty = qty_min;
            }
        }

        public void add_tempo (double value){
            tempo_qty += value;
            check_minmax_tempo ();
        }
        void check_minmax_tempo (){
            if (qty_max > qty_min) {
                if(tempo_qty > qty_max)
                    tempo_qty = qty_max;
                else if(tempo_qty < qty_min)
                    tempo_qty = qty_min;
            }
        }

        /// <summary>
        /// Makes the staged value permanent without clamping it again.
        /// </summary>
        public void apply_tempo (){
            qty = tempo_qty;
        }
        public void cancel_tempo (){
            tempo_qty = qty;
        }
        
    }
}
