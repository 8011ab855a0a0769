/** A module with requires, exports, opens, uses and provides. */
@Deprecated
module attr.demo {
    requires java.logging;
    requires transitive java.sql;
    requires static java.xml;
    exports demo.api;
    exports demo.impl to java.logging;
    opens demo.api;
    uses demo.api.Service;
    provides demo.api.Service with demo.impl.ServiceImpl;
}
