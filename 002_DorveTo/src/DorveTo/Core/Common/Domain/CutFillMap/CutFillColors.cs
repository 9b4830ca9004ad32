/*
 * Two cut/fill colour choices; default(CutFillColors) is Discrete, the zero member.
 */
namespace DorveTo.Core.Common.Domain.CutFillMap
{
    enum CutFillColors { Discrete, Gradient }
}
