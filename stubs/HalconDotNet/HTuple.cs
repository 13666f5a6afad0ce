// Stand-in for HALCON's HTuple, HalconException and HDevDisposeHelper: not HALCON. A tuple of
// integers, reals, strings and handles with HALCON's mixed-type rules, written from the
// project's calls (see ../shared/HALCON-STANDIN.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace HalconDotNet
{
    /// <summary>Base of the handle types (windows, 3D object models, scenes) a tuple can hold.</summary>
    public class HHandle : IDisposable
    {
        public virtual void Dispose() { }
    }

    public class HTuple : IDisposable
    {
        internal readonly List<object> V = new List<object>();

        public HTuple() { }
        public HTuple(int v) { V.Add((long)v); }
        public HTuple(long v) { V.Add(v); }
        public HTuple(double v) { V.Add(v); }
        public HTuple(string v) { V.Add(v); }
        public HTuple(bool v) { V.Add(v ? 1L : 0L); }
        public HTuple(HHandle v) { V.Add(v); }
        public HTuple(HTuple t) { V.AddRange(t.V); }
        public HTuple(params double[] v) { foreach (double d in v) V.Add(d); }
        internal HTuple(IEnumerable<object> v) { V.AddRange(v); }

        public static implicit operator HTuple(int v) { return new HTuple(v); }
        public static implicit operator HTuple(long v) { return new HTuple(v); }
        public static implicit operator HTuple(double v) { return new HTuple(v); }
        public static implicit operator HTuple(string v) { return new HTuple(v); }
        public static implicit operator HTuple(HHandle v) { return new HTuple(v); }
        public static explicit operator int(HTuple t) { return (int)t.L(0); }
        public static explicit operator double(HTuple t) { return t.D(0); }
        public static explicit operator string(HTuple t) { return t.S(0); }

        public int Length { get { return V.Count; } }
        internal object Single { get { if (V.Count != 1) throw Err(1401, "Tuple must hold one value"); return V[0]; } }
        internal double D(int i) { object o = At(i); if (o is long l) return l; if (o is double d) return d; throw Err(1401, "Wrong type of tuple element"); }
        internal long L(int i) { object o = At(i); if (o is long l) return l; if (o is double d) return (long)d; throw Err(1401, "Wrong type of tuple element"); }
        internal string S(int i) { object o = At(i); return o is string s ? s : Text(o); }
        internal object At(int i) { if (i < 0 || i >= V.Count) throw Err(1402, "Tuple index out of range"); return V[i]; }
        internal double[] Ds() { return Enumerable.Range(0, V.Count).Select(D).ToArray(); }
        internal static HalconException Err(int code, string msg) { return new HalconException(new HTuple(code, msg)); }
        private HTuple(int code, string msg) { V.Add((long)code); V.Add(msg); }

        static bool Num(object o) { return o is long || o is double; }
        static string Text(object o)
        {
            return o is double d ? d.ToString(CultureInfo.InvariantCulture) : Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        public HTuple this[int i]
        {
            get { return new HTuple(new[] { At(i) }); }
            set
            {
                while (V.Count <= i) V.Add(0L);
                V[i] = value.Single;
            }
        }
        public HTuple this[HTuple i]
        {
            get { return new HTuple(new[] { At((int)i) }); }
            set { this[(int)i] = value; }
        }

        // Element-wise arithmetic: a one-element operand repeats, int op int stays int.
        static HTuple Op(HTuple a, HTuple b, Func<long, long, long> li, Func<double, double, double> di, bool concat = false)
        {
            // Operands of unequal lengths, neither of length one, are cut to the shorter one here,
            // unlike HALCON, which raises an error for them.
            int n = a.V.Count == 1 ? b.V.Count : b.V.Count == 1 ? a.V.Count : Math.Min(a.V.Count, b.V.Count);
            if (a.V.Count == 0 || b.V.Count == 0) n = 0;
            var r = new HTuple();
            for (int i = 0; i < n; i++)
            {
                object x = a.V[a.V.Count == 1 ? 0 : i], y = b.V[b.V.Count == 1 ? 0 : i];
                if (concat && (x is string || y is string)) r.V.Add(Text(x) + Text(y));
                else if (!Num(x) || !Num(y)) throw Err(1401, "Wrong type in arithmetic");
                else if (x is long lx && y is long ly) r.V.Add(li(lx, ly));
                else r.V.Add(di(Convert.ToDouble(x), Convert.ToDouble(y)));
            }
            return r;
        }
        public static HTuple operator +(HTuple a, HTuple b) { return Op(a, b, (x, y) => x + y, (x, y) => x + y, true); }
        public static HTuple operator -(HTuple a, HTuple b) { return Op(a, b, (x, y) => x - y, (x, y) => x - y); }
        public static HTuple operator *(HTuple a, HTuple b) { return Op(a, b, (x, y) => x * y, (x, y) => x * y); }
        public static HTuple operator /(HTuple a, HTuple b) { return Op(a, b, (x, y) => x / y, (x, y) => x / y); }

        static bool Same(object x, object y)
        {
            if (Num(x) && Num(y)) return Convert.ToDouble(x) == Convert.ToDouble(y);
            return Equals(x, y);
        }
        public HTuple TupleEqual(HTuple t) { return new HTuple(V.Count == t.V.Count && V.Zip(t.V, Same).All(s => s)); }
        public HTuple TupleNotEqual(HTuple t) { return new HTuple((int)TupleEqual(t) == 0); }
        /// <summary>
        /// Only the first element of each tuple is compared here, unlike HALCON's tuple_less and
        /// tuple_greater, which compare whole tuples element by element.
        /// </summary>
        public HTuple TupleLess(HTuple t) { return new HTuple(D(0) < t.D(0)); }
        public HTuple TupleGreater(HTuple t) { return new HTuple(D(0) > t.D(0)); }
        public HTuple TupleAnd(HTuple t) { return new HTuple(L(0) != 0 && t.L(0) != 0); }
        public HTuple TupleOr(HTuple t) { return new HTuple(L(0) != 0 || t.L(0) != 0); }
        public HTuple TupleNot() { return new HTuple(L(0) == 0); }

        public int TupleLength() { return V.Count; }
        public HTuple TupleSelect(HTuple index) { return new HTuple(index.V.Select((o, i) => At((int)index.L(i)))); }
        public HTuple TupleSelectRange(HTuple from, HTuple to)
        {
            int a = (int)from, b = (int)to;
            if (b >= a) { At(a); At(b); }
            return new HTuple(V.Skip(a).Take(b - a + 1));
        }
        public HTuple TupleConcat(params HTuple[] t)
        {
            var r = new HTuple(this);
            foreach (HTuple x in t) r.V.AddRange(x.V);
            return r;
        }
        public HTuple TupleFind(HTuple t)
        {
            var r = new HTuple();
            for (int i = 0; i + t.V.Count <= V.Count && t.V.Count > 0; i++)
                if (t.V.Select((o, k) => Same(V[i + k], o)).All(s => s)) r.V.Add((long)i);
            return r.V.Count == 0 ? new HTuple(-1) : r;
        }
        public HTuple TupleStrstr(HTuple s) { return new HTuple(V.Select(o => (object)(long)Text(o).IndexOf(s.S(0), StringComparison.Ordinal))); }
        public HTuple TupleSplit(HTuple sep)
        {
            return new HTuple(S(0).Split(sep.S(0).ToCharArray()).Select(x => (object)x));
        }
        public HTuple TupleSum()
        {
            if (V.Count == 0) return new HTuple(0);
            HTuple r = new HTuple(new[] { V[0] });
            for (int i = 1; i < V.Count; i++) r = r + new HTuple(new[] { V[i] });
            return r;
        }
        HTuple Map(Func<double, double> f) { return new HTuple(V.Select((o, i) => (object)f(D(i)))); }
        public HTuple TupleSqrt() { return Map(Math.Sqrt); }
        public HTuple TupleAsin() { return Map(Math.Asin); }
        public HTuple TupleRad() { return Map(d => d * Math.PI / 180); }
        public HTuple TupleInt() { return new HTuple(V.Select((o, i) => (object)L(i))); }
        public HTuple TupleAdd(HTuple t) { return this + t; }
        public HTuple TupleMax2(HTuple t) { return Op(this, t, Math.Max, Math.Max); }
        public static HTuple TupleGenConst(HTuple n, HTuple v) { return new HTuple(Enumerable.Repeat(v.Single, (int)n)); }
        public static HTuple TupleGenSequence(HTuple start, HTuple end, HTuple step)
        {
            var r = new HTuple();
            for (HTuple i = start; i.Continue(end, step); i = i + step) r.V.Add(i.V[0]);
            return r;
        }

        /// <summary>The for-loop test: this <= end for a positive step, >= for a negative one.</summary>
        public bool Continue(HTuple end, HTuple step)
        {
            return step.D(0) >= 0 ? D(0) <= end.D(0) : D(0) >= end.D(0);
        }
        public HTuple Clone() { return new HTuple(this); }
        /// <summary>
        /// Frees nothing here, unlike HALCON, where disposing a tuple releases the handles it
        /// holds.
        /// </summary>
        public void Dispose() { }
        public override string ToString()
        {
            return V.Count == 1 ? Text(V[0]) : "[" + string.Join(",", V.Select(Text)) + "]";
        }
    }

    public class HalconException : Exception
    {
        readonly HTuple error;
        public HalconException(string message) : base(message) { error = new HTuple(new object[] { 0L, message }); }
        public HalconException(HTuple error)
            : base(error.V.OfType<string>().FirstOrDefault() ?? "HALCON error " + error.ToString())
        {
            long code = error.V.Count > 0 && error.V[0] is long l ? l : 0;
            this.error = new HTuple(new object[] { code, Message });
        }
        public void ToHTuple(out HTuple t) { t = new HTuple(error); }
    }

    /// <summary>Scope helper of exported code; tuples here need no freeing.</summary>
    public class HDevDisposeHelper : IDisposable
    {
        /// <summary>
        /// An empty body, unlike HALCON, where this helper disposes the temporary tuples and
        /// objects created inside its scope.
        /// </summary>
        public void Dispose() { }
    }
}
