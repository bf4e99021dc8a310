/*
 * What the pages need of the running setup: the application, the engine, the command it was
 * started with, and the exit code handed to the engine when the setup quits.
 */
using WixToolset.BootstrapperApplicationApi;

namespace ZaldeLix.Controller
{
    public class ZaldeLixModel
    {
        public ZaldeLixModel(ZaldeLixApplication bootstrapperApplication)
        {
            BootstrapperApplication = bootstrapperApplication;
        }

        public ZaldeLixApplication BootstrapperApplication { get; }

        public IEngine Engine => BootstrapperApplication.Engine;

        public IBootstrapperCommand Command => BootstrapperApplication.BootstrapperCommand;

        public int Result { get; set; }
    }
}
