using System;
using System.Runtime.InteropServices;

/// <summary>
/// The route wizard of the connection tools: it routes the hosts by the settings and keeps the
/// routes until they are cleared.
/// </summary>
public unsafe struct CRouteWizard
{
    public CRouteArray* routes;

    /// <summary>
    /// How many devices the wizard routes to their terminal; none for a crossing wizard.
    /// </summary>
    public int terminalCount;

    /// <summary>
    /// The crossing of each host: where the host's line passes nearest the crossed segment, it
    /// leaves the line at a right angle by the two sizes' halves and the clearance, runs past
    /// the crossed segment and comes back; sideways in plan (a riser across the crossed segment), or up.
    /// </summary>
    public static CRouteArray* route(CRouteWizard* wizard, CConnectionHostArray* hosts, CRouteSettings* settings)
    {
        if (wizard->terminalCount > 0)
        {
            return CScRouteToTerminalDecorator.route(wizard, hosts, settings);
        }
        global::Module1.clearWizardRouteArray(wizard);
        CRouteArray* array = (CRouteArray*)Marshal.AllocHGlobal(sizeof(CRouteArray));
        array->numberOfItems = hosts->CObjArray.numberOfItems;
        array->items = (CRoute*)Marshal.AllocHGlobal(Math.Max(1, hosts->CObjArray.numberOfItems) * sizeof(CRoute));
        double* o = settings->obstacle;
        for (int i = 0; i < hosts->CObjArray.numberOfItems; i++)
        {
            CConnectionHost* host = hosts->itemAs(i);
            double* l = host->line;
            double[] u = unit(l[3] - l[0], l[4] - l[1], l[5] - l[2]);
            double[] v = unit(o[3] - o[0], o[4] - o[1], o[5] - o[2]);
            // The parameter along the host's line of the point nearest the crossed segment's line.
            double[] w = { l[0] - o[0], l[1] - o[1], l[2] - o[2] };
            double b = dot(u, v), d = dot(u, w), e = dot(v, w), denominator = 1 - b * b;
            double t = denominator < 1e-9 ? -d : (b * e - d) / denominator;
            // A riser goes sideways across the crossed segment in plan; another host up, or to its left in plan.
            double[] n = Math.Abs(u[2]) > Math.Cos(Math.PI / 180) ? unit(-v[1], v[0], 0) : settings->vertical ? new double[] { 0, 0, 1 } : unit(-u[1], u[0], 0);
            double offset = (host->size + o[6]) / 2 + settings->clearance;
            double half = o[6] / 2 + host->size + settings->clearance;
            CRoute* route = array->items + i;
            route->hostId = host->hostId;
            double[] along = { t - half, t - half, t + half, t + half }, aside = { 0, offset, offset, 0 };
            for (int k = 0; k < 4; k++)
            {
                for (int c = 0; c < 3; c++)
                {
                    route->points[3 * k + c] = l[c] + u[c] * along[k] + n[c] * aside[k];
                }
            }
        }
        wizard->routes = array;
        return array;
    }

    internal static double dot(double[] a, double[] b)
    {
        return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
    }

    internal static double[] unit(double x, double y, double z)
    {
        double length = Math.Sqrt(x * x + y * y + z * z);
        return new[] { x / length, y / length, z / length };
    }
}
