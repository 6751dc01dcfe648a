/*
 * Write sends a log line to the callback and does nothing when no logger is set.
 */
namespace RestApiTemplate.Client {
    public static class Extensions {
        public static void Write(this Client.LoggingCallback logger, string text) {
            if(logger == null) {
                return;
            }

            logger.Invoke(text);
        }
    }
}
