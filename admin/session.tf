<html>
<head>
<title>fenvozo administration - Session settings</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Session settings</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="session">
<div class="toolbar">
<input type="submit" name="action" value="Server">
<input type="submit" name="action" value="Socket">
<input type="submit" name="action" value="Work Group">
<input type="submit" name="action" value="Servlets">
<input type="submit" name="action" value="Servlet Contexts">
<input type="submit" name="action" value="Aliases">
<input type="submit" name="action" value="Mime Types">
<input type="submit" name="action" value="Locales">
<input type="submit" name="action" value="Virtual Hosts">
<input type="submit" name="action" value="Messages">
<input type="submit" name="action" value="Pools">
<input type="submit" name="action" value="Realms">
<input type="submit" name="action" value="Users">
<input type="submit" name="action" value="Computers">
<input type="submit" name="action" value="Groups">
<input type="submit" name="action" value="Rights">
<input type="submit" name="action" value="ACLs">
<input type="submit" name="action" value="Resources">
<input type="submit" name="action" value="Logger">
<input type="submit" name="action" value="Templates">
<input type="submit" name="action" value="Archives">
<input type="submit" name="action" value="Session">
<input type="submit" name="action" value="Filesys">
</div>
<div class="error">%error_message%</div>
<table class="fields">
<tr><td>Timeout (minutes)</td><td><input type="text" name="timeout" value="%timeout%" size="10"></td></tr>
<tr><td>Store interval (minutes)</td><td><input type="text" name="interval" value="%interval%" size="10"></td></tr>
<tr><td>Session id source</td><td><label><input type="radio" name="source" value="cookie" %source_cookie%> cookie</label> <label><input type="radio" name="source" value="url" %source_url%> URL</label></td></tr>
<tr><td>Cookie name</td><td><input type="text" name="name" value="%name%" size="20"></td></tr>
<tr><td>Cookie comment</td><td><input type="text" name="comment" value="%comment%" size="40"></td></tr>
<tr><td>Cookie domain</td><td><input type="text" name="domain" value="%domain%" size="40"></td></tr>
<tr><td>Cookie path</td><td><input type="text" name="path" value="%path%" size="40"></td></tr>
<tr><td>Cookie maximum age</td><td><input type="text" name="max_age" value="%max_age%" size="10"></td></tr>
<tr><td>Secure cookie</td><td><label><input type="radio" name="secure" value="y" %secure_y%> yes</label> <label><input type="radio" name="secure" value="n" %secure_n%> no</label></td></tr>
<tr><td>Check IP address</td><td><label><input type="radio" name="check_ip_address" value="y" %check_ip_address_y%> yes</label> <label><input type="radio" name="check_ip_address" value="n" %check_ip_address_n%> no</label></td></tr>
<tr><td>Check session source</td><td><label><input type="radio" name="check_session_source" value="y" %check_session_source_y%> yes</label> <label><input type="radio" name="check_session_source" value="n" %check_session_source_n%> no</label></td></tr>
<tr><td>Session store class</td><td><input type="text" name="class_file" value="%class_file%" size="40"></td></tr>
<tr><td>Session store parameters (name=value a line)</td><td><textarea name="parameters" rows="4" cols="50">%parameters%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="Save">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
