/// <summary>
/// Serves as a command-line entry point that hands its arguments to org.apache.jasper.JspC.main,
/// with ObjectImpl setup before and a cleanup call after, and routes MemberwiseClone and ToString
/// through ObjectImpl helpers.
/// </summary>
public class JspPrecompiler
{
    public static void Main(System.String[] args)
    {
        main(args);
    }

    public static void main(System.String[] args)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(com.ms.vjsharp.lang.ObjectImpl).TypeHandle);
        org.apache.jasper.JspC.main(args);
        // Runs only when JspC.main returns normally; an exception skips this call.
        com.ms.vjsharp.util.Utilities.cleanupAfterMainReturns();
    }


    public new virtual object MemberwiseClone()
    {
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return base.MemberwiseClone();
    }


    public override string ToString()
    {
        return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
    }


    public JspPrecompiler()
    {
    }
} //JspPrecompiler 
