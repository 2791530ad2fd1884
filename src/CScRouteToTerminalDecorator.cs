using System;
using System.Runtime.InteropServices;

/// <summary>
/// The route wizard that routes a device to its terminal, the duct part it is connected to: from
/// the terminal to the device's connector. A route joining the terminal's line leaves it at the
/// elbow angle to the line, level with the terminal, and turns into the device's direction above
/// the device; a route from an open end runs on along the end, straight for the reducer space at
/// least, turns by the elbow angle to reach the device's axis and turns into it there.
/// </summary>
public unsafe struct CScRouteToTerminalDecorator
{
    public CRouteWizard CRouteWizard;

    public static CScRouteToTerminalDecorator* create()
    {
        CScRouteToTerminalDecorator* wizard = (CScRouteToTerminalDecorator*)Marshal.AllocHGlobal(sizeof(CScRouteToTerminalDecorator));
        wizard->CRouteWizard = default(CRouteWizard);
        wizard->CRouteWizard.terminalCount = 1;
        return wizard;
    }

    /// <summary>
    /// The routes of the wizard's devices, the first ones up to its terminal count; a device that
    /// can't be reached at the settings' angle gets no route. Each route's four points are where it
    /// leaves the terminal, its first turn, its turn into the device's axis and the device's
    /// connector; a leg that isn't needed has its points on each other.
    /// </summary>
    public static CRouteArray* route(CRouteWizard* wizard, CConnectionHostArray* hosts, CRouteSettings* settings)
    {
        global::Module1.clearWizardRouteArray(wizard);
        CRouteArray* array = (CRouteArray*)Marshal.AllocHGlobal(sizeof(CRouteArray));
        array->numberOfItems = 0;
        array->items = (CRoute*)Marshal.AllocHGlobal(Math.Max(1, hosts->CObjArray.numberOfItems) * sizeof(CRoute));
        int devices = 0;
        for (int i = 0; i < hosts->CObjArray.numberOfItems && devices < wizard->terminalCount; i++)
        {
            CConnectionHost* host = hosts->itemAs(i);
            if (!host->isConnectionHost(CConnectionHost.hostTypeKinds.CONNECT_DEVICE) || host->connectionHost == null)
            {
                continue;
            }
            devices++;
            double[] points = deviceRoute(host, host->connectionHost, settings);
            if (points != null)
            {
                CRoute* route = array->items + array->numberOfItems++;
                route->hostId = host->hostId;
                for (int k = 0; k < 12; k++)
                {
                    route->points[k] = points[k];
                }
            }
        }
        wizard->routes = array;
        return array;
    }

    private static double[] deviceRoute(CConnectionHost* device, CConnectionHost* terminal, CRouteSettings* settings)
    {
        double[] d = point(device->line, 0), dd = CRouteWizard.unit(device->line[3] - d[0], device->line[4] - d[1], device->line[5] - d[2]);
        double[] a = point(terminal->line, 0), b = point(terminal->line, 3), u = CRouteWizard.unit(b[0] - a[0], b[1] - a[1], b[2] - a[2]);
        double angle = settings->angle * Math.PI / 180;
        double[] s, q1, q2;
        if (settings->junction)
        {
            // The point above the device, level with the terminal's line, and the line's point
            // beside it; the junction moves back along the line so that the branch meets it at the
            // angle.
            double[] foot = along(a, u, CRouteWizard.dot(u, minus(d, a)));
            q2 = along(d, dd, CRouteWizard.dot(dd, minus(foot, d)));
            double t = CRouteWizard.dot(u, minus(q2, a)), lateral = length(minus(q2, along(a, u, t)));
            t -= lateral / Math.Tan(angle);
            if (t < 0 || t > length(minus(b, a)))
            {
                return null;
            }
            s = along(a, u, t);
            q1 = s;
        }
        else
        {
            // The open end's point and outward direction; the route reaches the device's axis
            // level with the end.
            s = a;
            q2 = along(d, dd, CRouteWizard.dot(dd, minus(s, d)));
            double[] w = minus(q2, s);
            double forward = CRouteWizard.dot(w, u), lateral = length(minus(w, along(new double[3], u, forward)));
            // The end runs across the device's axis, or straight at the device.
            if (Math.Abs(CRouteWizard.dot(u, dd)) > 1e-6 && (length(w) > 1e-6 || CRouteWizard.dot(u, dd) > -1 + 1e-6))
            {
                return null;
            }
            double straight = lateral < 1e-9 ? forward : forward - lateral / Math.Tan(angle);
            if (straight < settings->reducerSpace - 1e-9)
            {
                return null;
            }
            q1 = along(s, u, straight);
        }
        // The device's connector faces the terminal, which is not nearer than the device itself.
        if (CRouteWizard.dot(dd, minus(q2, d)) < -1e-9 || length(minus(s, d)) < 1e-9)
        {
            return null;
        }
        return new[] { s[0], s[1], s[2], q1[0], q1[1], q1[2], q2[0], q2[1], q2[2], d[0], d[1], d[2] };
    }

    private static double[] point(double* xyz, int offset)
    {
        return new[] { xyz[offset], xyz[offset + 1], xyz[offset + 2] };
    }

    private static double[] minus(double[] p, double[] q)
    {
        return new[] { p[0] - q[0], p[1] - q[1], p[2] - q[2] };
    }

    private static double[] along(double[] p, double[] direction, double distance)
    {
        return new[] { p[0] + direction[0] * distance, p[1] + direction[1] * distance, p[2] + direction[2] * distance };
    }

    private static double length(double[] v)
    {
        return Math.Sqrt(CRouteWizard.dot(v, v));
    }
}
