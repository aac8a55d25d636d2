<%@ Application Language="C#" %>
<script runat="server">
    // The store runs its order pipeline while the application runs.
    void Application_Start(object sender, EventArgs e)
    {
        RaldaRel.Commercial.OrderPipeline.OrderPipelineController.Start();
    }

    void Application_End(object sender, EventArgs e)
    {
        RaldaRel.Commercial.OrderPipeline.OrderPipelineController.Stop();
    }
</script>
