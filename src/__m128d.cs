/// <summary>
/// Two packed doubles of an SSE register, as the matrix library's reductions hand them.
/// </summary>
internal struct __m128d
{
    internal double m128d_f64_0;
    internal double m128d_f64_1;
}
