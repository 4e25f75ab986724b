/*
 * Holds one animated property's start value and its per-step increment.
 */
namespace LORDELIN.Shared
{
    public class SourcePropertyAnimationConfiguration
    {
         public AnimationProperties PropertyName{ get; set; }
         public double StartValue{ get; set; }
         public double Increment{ get; set; }
    }
}
