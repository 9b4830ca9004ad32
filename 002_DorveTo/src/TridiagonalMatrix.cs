using System;
using System.Linq;
using System.Text;

/// <summary>
/// Stores an N×N three-band matrix as three length-N arrays; row i keeps its sub-diagonal entry in
/// Lower[i] and its super-diagonal entry in Upper[i].
/// </summary>
internal sealed class TridiagonalMatrix
{
    //three diagonal lines of the matrix hat contains (n elements)
    public double[] Lower;
    public double[] Diagonal;
    public double[] Upper;

    #region constructors

    public TridiagonalMatrix(int N)
    {
        this.Lower = new double[N];
        this.Diagonal = new double[N];
        this.Upper = new double[N];
    }

    #endregion

    #region Properties

    /// <summary>
    /// A matrix built by the constructor always has non-null arrays, so the zero branch only covers
    /// fields set to null afterwards.
    /// </summary>
    public int Size()
    {
        if (this.Lower == null)
        {
            return 0;
        }
        return this.Lower.Length;
    }


    /// <summary>
    /// 按索引访问矩阵的元素值，仅允许访问主对角线以及上下方一条斜线上元素的值
    /// </summary>
    /// <param name="row">行</param>
    /// <param name="col">列</param>
    /// <returns>行row列col的元素值</returns>
    public double this[int row, int col]
    {
        get
        {
            // Row minus column picks the band: 0 is the main diagonal, -1 the entry right of it, 1
            // the entry left of it; every other cell reads as 0.
            int comrowcol = row - col;
            //是主对角
            if (comrowcol == 0)
            {
                return this.Diagonal[row];
            }
            else if (comrowcol == -1)
            {
                return this.Upper[row];//上对角
            }
            else if (comrowcol == 1)
            {
                return this.Lower[row];//下对角
            }
            else
            {
                return 0;
            }
        }
        set
        {
            int comrowcol = row - col;

            if (comrowcol == 0)
            {
                this.Diagonal[row] = value;
            }
            else if (comrowcol == -1)
            {
                this.Upper[row] = value;
            }
            else if (comrowcol == 1)
            {
                this.Lower[row] = value;
            }
            else
            {
                // Cells outside the three bands have no storage, so writing to them throws instead
                // of being dropped.
                throw new ArgumentException("这个位置不能赋值");
            }
        }
    }

    /// <summary>
    /// the string of the matrix
    /// </summary>
    /// <param name="format">formate</param>
    /// <param name="headerText">header text</param>
    /// <returns></returns>
    public string Format(string format, string headerText)
    {
        if (this.Size() > 0)
        {
            StringBuilder string_builder = new StringBuilder();

            string str_format = " {0:" + format + "}";

            //print each row
            for (int i = 0; i < this.Size(); i++)
            {
                string_builder.Append(headerText);
                //print each column
                for (int j = 0; j < this.Size(); j++)
                {
                    string_builder.AppendFormat(str_format, this[i, j]);
                    if (j < this.Size() - 1)
                    {
                        string_builder.Append(",");
                    }
                }
                string_builder.AppendLine();
            }
            return string_builder.ToString();
        }

        return headerText + " (Empty matrix)";
    }

    #endregion

    #region tridiagonal equation

    /// <summary>
    /// 求解对角矩阵，矩阵方程
    /// </summary>
    /// <param name="b"></param>
    /// <returns></returns>
    public double[] Solve(double[] b)
    {
        // Thomas algorithm: a forward sweep removes the lower band, then back substitution solves
        // from the last row upward. It does no pivoting, so a zero pivot gives Infinity or NaN
        // instead of an exception.
        int N = this.Size();
        if (b.Length != N)
        {
            throw new ArgumentException("矩阵阶数和向量长度不等！");
        }
        //求矩阵[A]的diag1
        double[] diag1 = new double[N];

        // A=|b1,c1,0,0,...,0|      B=|d[0]|
        //   |a2,b2,c2,0,...,0|      B=|d[1]|
        //   |0,a3,b3,c3,...,0|      B=|d[2]|
        //     ......(N阶)

        diag1[0] = this.Upper[0] / this.Diagonal[0];
        // diag1[i] is the scaled upper entry after elimination. Lower[0] and Upper[N-1] are never
        // read as matrix cells.
        for (int i = 1; i < N; i++)
        {
            diag1[i] = this.Upper[i] / (this.Diagonal[i] - diag1[i - 1] * this.Lower[i]);
        }

        //求矩阵[A]的d1
        double[] d1 = new double[N];

        d1[0] = b[0] / this.Diagonal[0];
        for (int i = 1; i < N; i++)
        {
            d1[i] = (b[i] - d1[i - 1] * this.Lower[i]) / (this.Diagonal[i] - diag1[i - 1] * this.Lower[i]);
        }

        //解线性方程组[A]{X}={B}
        double[] X = new double[N];
        // The last row has no upper entry, so its solution equals the eliminated right side. For
        // example N=1, Diagonal {2}, b {4} gives X {2}. With N=0 this index is -1 and throws,
        // because diag1[0] is read earlier.
        X[N - 1] = d1[N - 1];
        for (int i = N - 2; i >= 0; i--)
        {
            X[i] = d1[i] - diag1[i] * X[i + 1];
        }
        return X;
    }


    #endregion

}
