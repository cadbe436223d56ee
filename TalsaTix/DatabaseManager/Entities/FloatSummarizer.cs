/*
 * Running float summaries that ignore NaN inputs. FloatSummarizer tracks count, sum, minimum and
 * maximum, and SzelIranyFloatSummarizer also stores each value so that its average is a circular
 * mean of angles. Until the first non-NaN value arrives, every statistic is NaN and Count is 0, so
 * an empty or all-NaN series yields NaN, not zero.
 */
using System;

namespace TalsaTix.DatabaseManager.Entities {
    public class FloatSummarizer {
        /// <summary>
        /// This flag stays true until the first non-NaN Add, which seeds min, max and sum instead
        /// of combining them with NaN.
        /// </summary>
        protected bool _isAllNaN;
        protected float _min;
        protected float _max;
        protected float _sum;
        protected int _count;

        public FloatSummarizer() {
            _min = float.NaN;
            _max = float.NaN;
            _sum = float.NaN;
            _count = 0;
            _isAllNaN = true;
        }

        public float Min {
            get { return _min; }
        }

        public float Max {
            get { return _max; }
        }

        public float Sum {
            get { return _sum; }
        }

        public int Count {
            get { return _count; }
        }

        public virtual float Avg {
            get {
                // For example, the inputs 2, NaN and 4 give Sum 6 and Count 2, so Avg is 3.
                if (Count == 0) return float.NaN;
                if (float.IsNaN(Sum)) return float.NaN;
                return Sum/Count;
            }
        }

        public virtual void Add(float f) {
            if (!float.IsNaN(f)) {
                if (_isAllNaN) {
                    _min = f;
                    _max = f;
                    _sum = f;
                    _isAllNaN = false;
                }
                else {
                    if (f < _min) _min = f;
                    if (f > _max) _max = f;
                    _sum += f;
                }
                _count++;
            }
        }
    }


    public class SzelIranyFloatSummarizer : FloatSummarizer {
        /// <summary>
        /// Avg reads only this list; min, max and sum are still kept but do not affect it.
        /// </summary>
        System.Collections.Generic.List<float> _listItems;


        public SzelIranyFloatSummarizer() {
            _listItems = new System.Collections.Generic.List<float>();
        }

        public override float Avg {
            get { return MeanAngle(_listItems); }
        }

        private const float PIPer180 = (float) Math.PI/180F; //Radian/Degree
        private const float C180PerPI = 180F/(float) Math.PI; //Degree/Radian

        /// <summary>
        /// Values are taken as degrees. Each one becomes a unit vector, the vectors are averaged,
        /// and atan2 gives the direction, so 350 and 10 average to 0, not 180.
        /// </summary>
        private static float MeanAngle(System.Collections.Generic.List<float> angleValues) {
            if (angleValues.Count == 0) return float.NaN;

            float MeanAngle;
            var sine = 0F;
            var cosine = 0F;
            var numValues = 0F;

            foreach (var c in angleValues) {
                sine = sine +
                       (float) (Math.Sin(c*PIPer180)); //Radian/Degree; Converting the measured angles in Radian's
                cosine = cosine +
                         (float) (Math.Cos(c*PIPer180)); //Radian/Degree; Converting the measured angles in Radian's
                numValues++;
            }
            // Claculating the values

            sine = sine/numValues;
            cosine = cosine/numValues;

            // Rounding to five decimals lets opposite angles such as 90 and 270 cancel to exactly
            // zero despite float error, which then yields NaN.
            sine = (float) Math.Round(sine, 5);
            cosine = (float) Math.Round(cosine, 5);

            if ((sine == 0.0) && (cosine == 0.0)) {
                MeanAngle = float.NaN;
            }
            else {
                MeanAngle = (float) Math.Atan2(sine, cosine)*C180PerPI; //Degree/Radian
            }

            // Atan2 returns results from −180 to 180, so negatives are shifted into 0–360; NaN
            // fails the comparison and passes through unchanged.
            if (MeanAngle < 0) MeanAngle += 360;

            return MeanAngle;
        }

        public override void Add(float f) {
            if (!float.IsNaN(f)) {
                if (_isAllNaN) {
                    _min = f;
                    _max = f;
                    _sum = f;
                    _isAllNaN = false;
                    _listItems.Add(f);
                }
                else {
                    if (f < _min) _min = f;
                    if (f > _max) _max = f;
                    _sum += f;
                    _listItems.Add(f);
                }
                _count++;
            }
        }
    }
}
