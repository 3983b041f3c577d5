/*
 * Reads identifying and capacity data from a reader reached over a network socket and saves it as
 * a two-line CSV file. Main takes the address and an optional file name from the command line and
 * passes them to conectar. conectar opens the socket, attaches the reader to a network object
 * bound to that socket, and queries status and then reader info. It writes the results under a
 * "registros" folder in the working directory, disconnects, and ends the process with an exit
 * code.
 */
using System;
using RecogSys.RdrAccess;
using System.Text;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using RsiDotNetDLL;





namespace traeinfo
{
    class Program
    {

        /// <summary>
        /// These three objects are created anew on every conectar call and are shared by its
        /// connect, query and disconnect steps.
        /// </summary>
        private CRsiComWinsock myIP;
        private CRsiNetwork myNetwork;
        private CRsiHandReader myRdr;

        static void Main(string[] args)
        {
           
            // Get the command line arguments.
            string[] commandLine = System.Environment.GetCommandLineArgs();
            Console.WriteLine("GetCommandLineArgs: {0}", String.Join(", ",commandLine));


            Program reader = new Program();

            // Index 0 of GetCommandLineArgs is the program itself, so a length of 3 means the user
            // gave both an address and a file name.
            if (commandLine.Length == 3)
                {
                reader.conectar(commandLine[1], commandLine[2]);
                }
            else if (commandLine.Length > 1)
            {
                // With any other count, only the address is used and the name is built from it
                // later.
                reader.conectar(commandLine[1], "");
            }
            else
            {
                Console.WriteLine("Uso: traeinfo IP [fichero]");
                System.Environment.Exit(1);
            }

        }


        public void conectar(string handpunchIP, string fileName)
        {


            //StringBuilder para crear el render a txt
            StringBuilder render = new StringBuilder();
            // The column order here must match the field order of the data row appended below.
            render.AppendLine("model,serial,eeprom_version,memory_size,adapter_type,total_users,max_users,total_logs,max_logs");

            string fileNameReaderId = null;

            myIP = new CRsiComWinsock();
            myNetwork = new CRsiNetwork();
            myRdr = new CRsiHandReader();

            // Starts at 1 so that the failure check below depends only on the status result when
            // the info command is never sent.
            int retval = 1;

            int errorVal;

            int exitCode = 0;

            RSI_STATUS status = new RSI_STATUS(); 
            RSI_DATALOG dataLog = new RSI_DATALOG(); 
            RSI_READER_INFO ReaderInfo = new RSI_READER_INFO();



            //LLAMAMOS LA DLL(Iclock)
            RsiDotNetDLL.Class1 adaptador = new RsiDotNetDLL.Class1();

          



            Console.Write("Conectando...\n");            
            // The code treats a return of 1 as success here and for the reader commands that
            // follow.
            errorVal = this.myIP.Connect(handpunchIP);

       

            if (errorVal == 1)
            {

                // The reader gets address 0 and is attached to the network, which is then bound to
                // the open socket; the reader commands are sent only after both steps.
                myRdr.SetAddress(0);


                this.myNetwork.Attach(myRdr);
                this.myNetwork.SetCom(myIP); /**<	Central network monitor receives focus.*/

                // A failed status or reader-info command ends the run with nothing saved.
                errorVal = myRdr.CmdGetStatus(status);
                if (errorVal == 1)
                {
                    Console.WriteLine("CONECTADO OK\n");
                    retval = myRdr.CmdGetReaderInfo(ReaderInfo);
                }
                if (errorVal != 1 || retval != 1)
                {
                    Console.WriteLine("Falla al leer el estado o la informacion del HandPunch");
                    myIP.Disconnect();
                    this.myNetwork.Detach(myRdr);
                    System.Environment.Exit(1);
                }
                // Prints the same nine fields that are written to the CSV row.
                Console.WriteLine("INFO {0},{1},{2},{3},{4},{5},{6},{7},{8}", ReaderInfo.model, ReaderInfo.sn, ReaderInfo.pConfig.Get(), ReaderInfo.memory.ToString(),
                                                                              ReaderInfo.adaptorType, ReaderInfo.usersEnrolled, ReaderInfo.userCap,
                                                                              ReaderInfo.dlogsPresent, ReaderInfo.dlogCap);



                //Añadimos lo obtenido a un nuevo StringBuilder
                render.AppendLine(
                      ReaderInfo.model.ToString() + ","
                    + ReaderInfo.sn.ToString() + ","
                    + ReaderInfo.pConfig.Get() + ","
                    + ReaderInfo.memory.ToString() + ","
                    + ReaderInfo.adaptorType.ToString() + ","
                    + ReaderInfo.usersEnrolled.ToString() + ","
                    + ReaderInfo.userCap.ToString() + ","
                    + ReaderInfo.dlogsPresent.ToString() + ","
                    + ReaderInfo.dlogCap.ToString()

                );




                fileNameReaderId = fileName;
                if (fileNameReaderId.Length == 0) {
                    //Creamos el nombre del fichero al que se guardaran los resultados en base a la ip
                    fileNameReaderId = handpunchIP + "_readerinfo.csv";
                }
                


                String pathString = Directory.GetCurrentDirectory();

                String path = pathString + "\\registros\\" + fileNameReaderId;

                string DirectoryPath = Path.GetDirectoryName(path);

                //Bloque para crear un archivo con los valores anteriores
                try
                {

                    // Determina si el directorio existe ya
                    if (!Directory.Exists(DirectoryPath))
                    {
                        // Crea el directorio
                        Directory.CreateDirectory(DirectoryPath);
                    }

                    // Determina si el directorio existe
                    if (Directory.Exists(DirectoryPath))
                    {
                        // Creamos un writer en con el patch indicado 
                        using (StreamWriter writer = new StreamWriter(path))
                        {
                            // StreamWriter replaces any existing file at this path.
                            writer.Write(render.ToString());
                        }

                        Console.WriteLine("######### INFORMACION DEL DISPOSITIVO GUARDADO EN LA UBICACION #########");
                        Console.WriteLine(path);
                        Console.WriteLine("####################################################### \n");
                    }

                }
                catch (Exception e)
                {
                    // Any exception from creating the folder or writing the file ends up here. It
                    // sets exit code 1, but the disconnect below still runs.
                    Console.Write("Ha habido un error al intentar crear el fichero:" + Environment.NewLine + Environment.NewLine + fileNameReaderId + Environment.NewLine + Environment.NewLine + e.Message + Environment.NewLine + "Error al crear archivo");
                    exitCode = 1;
                }




            }
            else
            {
                Console.Write("Falla al intentar conectarse al HandPunch");
                exitCode = 1;

                // The failed socket object is disposed and replaced, so the Disconnect call after
                // this branch runs on a fresh object.
                myIP.Dispose();
                myIP = new CRsiComWinsock();
            }


            // Both the success and connect-failure paths reach this cleanup. The status or
            // reader-info failure path has already done its own cleanup and exited.
            myIP.Disconnect();
            this.myNetwork.Detach(myRdr);

            //Salimos
            Console.WriteLine("DESCONECTADO OK");
            // Exit code is 1 when the connection or the file write failed.
            System.Environment.Exit(exitCode);
        }
    }
}
