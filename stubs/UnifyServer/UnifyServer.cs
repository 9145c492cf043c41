// Stand-in for the Unify WCF server (UnifyWCF.svc), which can't be had here: serves the two operations of
// IUnifyWcf that PAMerp calls over BasicHttpBinding. It starts only the workflows it is configured with,
// records each start and lists the configured workflows.
// Start: mono UnifyServer.exe <url> <workflow> [<workflow> ...]
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Nornenia.SAP.UnifyWcfService;

[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
public class UnifyServer : IUnifyWcf
{
    readonly List<string> workflows;

    /// <summary>One line per started workflow: id, workflow, start user and the properties as name=value.</summary>
    public readonly List<string> Started = new List<string>();

    public UnifyServer(IEnumerable<string> workflows)
    {
        this.workflows = workflows.ToList();
    }

    public static void Main(string[] args)
    {
        using (Start(new UnifyServer(args.Skip(1)), args[0]))
        {
            Console.WriteLine("Unify stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public static ServiceHost Start(UnifyServer server, string url)
    {
        var host = new ServiceHost(server, new Uri(url));
        host.AddServiceEndpoint(typeof(IUnifyWcf), new BasicHttpBinding(), "");
        host.Open();
        // Mono's ServiceHost.Open leaves an ambient transaction on the calling thread; database connections opened
        // there later would enlist in it.
        System.Transactions.Transaction.Current = null;
        return host;
    }

    public string Workflow_StartNew(string wfName, string startUser, List<string> itemUris, List<NameValue> properties, string extendedProperties)
    {
        if (!workflows.Contains(wfName))
            throw new FaultException("The workflow '" + wfName + "' is not configured.");

        string id = Guid.NewGuid().ToString("N");
        string line = id + " " + wfName + " " + startUser + string.Concat((properties ?? new List<NameValue>()).Select(p => " " + p.Name + "=" + p.Value));
        lock (Started)
            Started.Add(line);
        Console.WriteLine(line);
        return id;
    }

    public List<string> Workflow_ListWebServiceStarts()
    {
        return new List<string>(workflows);
    }
}
