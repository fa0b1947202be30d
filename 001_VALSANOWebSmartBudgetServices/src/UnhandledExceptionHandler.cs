/*
 * A SOAP extension that buffers each message in a MemoryStream so the service's unhandled
 * exceptions can be logged. ChainStream keeps the pipeline's stream and hands the pipeline a
 * memory buffer in its place. Before deserialization, ProcessMessage copies the incoming request
 * into the buffer. After serialization, it logs any exception on the message and copies the
 * buffered response back out. No initializer state is used.
 */
using System;
using System.Web.Services.Protocols;
using System.IO;

namespace VALSANO.Web.SmartBudget.Services
{
    public class UnhandledExceptionHandler : SoapExtension
    {
        /// <summary>
        /// The stream the pipeline passed to ChainStream, which is the real source of the request
        /// and the destination of the response.
        /// </summary>
        Stream m_oldStream;
        /// <summary>
        /// The buffer returned from ChainStream, which the pipeline reads the request from and
        /// writes the response into.
        /// </summary>
        Stream m_newStream;

        /// <summary>
        /// Implements the GetInitializer method where we can setup the object when the web server configured the resource
        /// </summary>
        /// <param name="methodInfo"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public override object GetInitializer(System.Web.Services.Protocols.LogicalMethodInfo methodInfo,
            System.Web.Services.Protocols.SoapExtensionAttribute attribute)
        {
            // There is no per-method setup, so Initialize receives null.
            return null;
        }

        public override object GetInitializer(Type serviceType)
        {
            return null;
        }

        public override void Initialize(object initializer)
        {
        }


        /// <summary>
        /// Implements the ChainStream method where we can receive the stream on the going and returning with the serving pipeline
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override System.IO.Stream ChainStream(System.IO.Stream stream)
        {
            m_oldStream = stream;
            m_newStream = new MemoryStream();
            return m_newStream;
        }


        ///<summary>
        /// Copies the stream to another destination
        ///</summary>
        ///<param name="fromStream"></param>
        ///<param name="toStream"></param>
        private static void Copy(Stream fromStream, Stream toStream)
        {
            // The data is copied as text through a StreamReader and a StreamWriter. Neither is
            // disposed, so both underlying streams stay open after the copy.
            StreamReader reader = new StreamReader(fromStream);
            StreamWriter writer = new StreamWriter(toStream);
            writer.Write(reader.ReadToEnd());
            writer.Flush();
        }

        ///<summary>
        /// Return the message to client
        ///</summary>
        ///<param name="message"></param>
        public override void ProcessMessage(System.Web.Services.Protocols.SoapMessage message)
        {
            switch (message.Stage)
            {
                // Copy the requested message into the newStream   
                case SoapMessageStage.BeforeDeserialize:

                    Copy(m_oldStream, m_newStream);
                    // The buffer is rewound so deserialization reads the request from its start.
                    m_newStream.Position = 0;
                    break;
                // Log the error, if any, and pass the response on
                case SoapMessageStage.AfterSerialize:

                    if (message.Exception != null)
                        Logger.Error("Необработанная ошибка сервиса:::", message.Exception);

                    // The buffer is rewound so the whole serialized response is copied back to the
                    // pipeline's stream.
                    m_newStream.Position = 0;
                    Copy(m_newStream, m_oldStream);
                    break;
            }
        }
    }
}
