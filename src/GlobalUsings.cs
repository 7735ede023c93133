// Names the project's files use without importing them. DbKey.X is the record key X of the data
// store (the same type a file gets by importing Elmetor.PosCore.DataStore.DbRecords.DbKey),
// DbRecords.X a record of the data store, EGatewayClient.X a type of the gateway client library.
global using DbKey = Elmetor.PosCore.DataStore.DbRecords.DbKey;
global using DbRecords = Elmetor.PosCore.DataStore.DbRecords;
global using EGatewayClient = Elmetor.LES.EGateway.EGatewayClient;
